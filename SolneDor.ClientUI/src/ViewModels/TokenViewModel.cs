/*
 * Shows the installation's serialized token as text, lets the user edit it, and writes it back
 * through SetTokenCommand. DecodedToken base64url-decodes the first two dot-separated parts for
 * display. The constructor reads the current token from the installation's TokenProvider.
 * ExpirationDate is filled only when that provider is a TokenAgent.
 */
using System;
using System.Text;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.ClientUI.ViewModels
{
    public class TokenViewModel : ObservableObject
    {
        private readonly InstallationFacade _installation;

        private string _token;

        public string Token
        {
            get => _token;
            set => Set(ref _token, value);
        }
        public ICommand SetTokenCommand { get; }
        public string DecodedToken { get => DecodeToken(); }
        public DateTime ExpirationDate { get; set; }
        private string DecodeToken()
        {
            // Only the first two segments, header and payload, are decoded. Anything after the
            // second dot is ignored.
            var parts = _token.Split('.');
            return "Header: " + DecodeString(parts[0]) + "\n" + "Payload: " + DecodeString(parts[1]);
        }

        private string DecodeString(string base64UrlNoPadding)
        {
            //Add padding if there is none and replace URL-safe symbols with regular ones:
            var base64 = base64UrlNoPadding.Replace('-', '+').Replace('_', '/');
            // Pads up to a multiple of four. Length 22 gives (4 − 2) % 4 = 2 '=' characters, and
            // length 24 gives (4 − 0) % 4 = 0.
            var base64Padded = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');

            return Encoding.UTF8.GetString(Convert.FromBase64String(base64Padded));
        }

        public TokenViewModel(InstallationFacade installation)
        {
            SetTokenCommand = new RelayCommand(_ => SetToken());
            _installation = installation;
            // The serialized token bytes are read as UTF-8 text.
            _token = StringUtils.ByteArrayToStringUTF8(_installation.TokenProvider.GetSerializedToken());
            if (_installation.TokenProvider is TokenAgent tokenAgent)
            {
                ExpirationDate = tokenAgent.GetToken().ExpirationDate;
            }
        }

        /// <summary>
        /// The edited text is encoded as UTF-8 and passed to the provider cast to ITokenAgent.
        /// </summary>
        private void SetToken()
        {
            ((ITokenAgent)_installation.TokenProvider).SetToken(Encoding.UTF8.GetBytes(Token));
        }
    }
}
