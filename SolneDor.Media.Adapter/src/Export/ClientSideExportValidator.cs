/*
 * Applies the current user's profile rules to the export file path and returns the file to use
 * inside a MethodResult. The checks run in order: a forced default password rejects the export,
 * and an enforced default path that is blank rejects it. Otherwise an enforced path is joined with
 * the wanted name. The profile comes from the installation's current user profile or, when that is
 * null, is fetched with the caller's token.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.Adapter.Export
{
    public class ClientSideExportValidator
    {
        /// <summary>
        /// Each backslash-separated segment may not hold a quote, angle bracket, colon, slash,
        /// backslash, pipe, question mark or asterisk, and a backslash may only follow a segment
        /// that doesn't end in a space or dot. Example: a\b.avi matches, C:\b.avi fails on the
        /// colon, and an empty string matches.
        /// </summary>
        private const string RELATIVE_PATH_PATTERN = @"^(((?![""""<>:/\\|?*]).)+((?<![ .])\\)?)*$";
        private readonly IInstallationRepository _installationRepository;

        private IInstallationFacade InstallationFacade(Guid installationId) =>
            _installationRepository.GetInstallationFacade(installationId);

        public ClientSideExportValidator(IInstallationRepository installationRepository)
        {
            // Without a repository, the InstallationManager singleton serves as one.
            _installationRepository = installationRepository ?? InstallationManager.GetInstance();
        }

        public MethodResult<string> ValidateDefaultSettings(Guid installationId, IToken token, string wantedExportFile)
        {
            var userProfile = GetCurrentProfile(InstallationFacade(installationId), token);
            if (userProfile.EnforceDefaultPassword)
            {
                return new MethodResult<string>(new Error(ErrorCode.AuthorizationFailedForUserAction));
            }

            if (!CheckDefaultClientSideExportPath(userProfile))
            {
                return new MethodResult<string>(new Error(ErrorCode.MediaExportDefaultClientSideExportPathNotSet));
            }

            // With the path enforced, a relative name is kept below the default folder and any
            // other name is cut to its file name. Example: default X:\Exports and wanted
            // C:\tmp\a.avi give X:\Exports\a.avi.
            var exportFile = userProfile.EnforceDefaultClientSideExportPath
                ? Path.Combine(userProfile.DefaultClientSideExportPath,
                    IsRelativePath(wantedExportFile) ? wantedExportFile : Path.GetFileName(wantedExportFile))
                : wantedExportFile;

            // This case still returns the combined file alongside the error, and the exporter goes
            // on with it.
            if (userProfile.EnforceDefaultClientSideExportPath &&
                !IsRelativePath(wantedExportFile))
            {
                return new MethodResult<string>(new Error(ErrorCode.MediaExportFilenameMustBeRelative), exportFile);
            }

            return new MethodResult<string>(exportFile);
        }

        private bool IsRelativePath(string exportFile)
        {
            try
            {
                // The match is limited to 5 ms, and a timeout counts as not relative.
                return Regex.IsMatch(exportFile, RELATIVE_PATH_PATTERN,
                    RegexOptions.None, TimeSpan.FromMilliseconds(5));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        private Profile GetCurrentProfile(IInstallationFacade installationFacade, IToken token)
        {
            var userProfile = installationFacade.CurrentUserProfile;
            // Fallback when the facade holds no current profile: the profile is read with the
            // caller's token.
            if (userProfile == null)
            {
                var changeProfileUserInformationProvider = new UserInformationProvider(
                    installationFacade.AuthAgent,
                    installationFacade.EntityAgent,
                    installationFacade.EventAgent,
                    installationFacade.TokenAgent)
                {
                    Token = token
                };

                userProfile = changeProfileUserInformationProvider.GetUserProfile();
            }

            return userProfile;
        }

        private bool CheckDefaultClientSideExportPath(Profile userProfile)
        {
            // Passes when the path is not enforced, or when it is enforced and not blank.
            return !userProfile.EnforceDefaultClientSideExportPath || !string.IsNullOrWhiteSpace(userProfile.DefaultClientSideExportPath);
        }
    }
}
