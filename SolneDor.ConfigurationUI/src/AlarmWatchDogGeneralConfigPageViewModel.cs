/*
 * Edits the general settings of an alarm watchdog server entry. UpdateViewModel copies each field
 * of the layer entity, cast to AlarmWatchdogServerInfo, into a dependency property, and
 * UpdateEntity writes the fields back the same way. Every property registers OnPagePropertyChanged
 * as its change hook, so UpdateViewModel sets IgnoreModified before loading and clears it at the
 * end; the hooks fired by the load therefore run while IgnoreModified is set. The password is held
 * in plain form in Password while shown, and is turned into its stored form with
 * AlarmWatchdogServerInfo.Encrypt only when the entity is written.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
   public class AlarmWatchDogGeneralConfigPageViewModel : ConfigPageViewModel
   {
      private readonly ILogger _log = LoggerFactory.GetLogger(typeof(AlarmWatchDogGeneralConfigPageViewModel));

      /// <summary>
      /// The 12000 default matches the fallback UpdateViewModel applies to a negative stored port,
      /// so an unloaded page and an entity with a negative port both show 12000.
      /// </summary>
      public static readonly DependencyProperty TcpPortProperty =
         DependencyProperty.Register("TcpPort", typeof(int), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                                     new UIPropertyMetadata(12000, OnPagePropertyChanged));

      public static readonly DependencyProperty TcpServerProperty =
         DependencyProperty.Register("TcpHost", typeof(string), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                                     new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

      /// <summary>
      /// Registered as TcpSolneDorHost to match the wrapper property below rather than the field
      /// name; WPF bindings resolve the registered name, so both must stay equal when either is
      /// renamed.
      /// </summary>
      public static readonly DependencyProperty CayugaServerProperty =
         DependencyProperty.Register("TcpSolneDorHost", typeof(string), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                                     new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

      /// <summary>
      /// The 60000 default matches the fallback UpdateViewModel applies to a negative stored
      /// SolneDor port.
      /// </summary>
      public static readonly DependencyProperty CayugaPortProperty =
         DependencyProperty.Register("TcpSolneDorPort", typeof(int), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                                     new UIPropertyMetadata(60000, OnPagePropertyChanged));

      public static readonly DependencyProperty UserProperty =
         DependencyProperty.Register("SolneDorUser", typeof(string), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                                     new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

      public static readonly DependencyProperty PasswordProperty =
         DependencyProperty.Register("Password", typeof(string), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                                     new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

      public static readonly DependencyProperty UserProfileProperty =
         DependencyProperty.Register("SolneDorProfile", typeof(string), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                                     new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

      public static readonly DependencyProperty DescriptionProperty =
         DependencyProperty.Register("Description", typeof(string), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                                     new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

      public static readonly DependencyProperty IsActivatedProperty =
   DependencyProperty.Register("IsActivated", typeof(bool), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                               new UIPropertyMetadata(false, OnPagePropertyChanged));

      public static readonly DependencyProperty UseNATProperty =
   DependencyProperty.Register("UseNAT", typeof(bool), typeof(AlarmWatchDogGeneralConfigPageViewModel),
                               new UIPropertyMetadata(false, OnPagePropertyChanged));

      /// <summary>
      /// Holds the stored form of the password as last read from the entity; UpdateEntity builds
      /// the stored form anew from Password instead of reusing this value.
      /// </summary>
      private string _passwordCrypted = String.Empty;

      public int TcpPort
      {
         get { return (int)GetValue(TcpPortProperty); }
         set { SetValue(TcpPortProperty, value); }
      }

      public string TcpHost
      {
         get { return (string)GetValue(TcpServerProperty); }
         set { SetValue(TcpServerProperty, value); }
      }

      public string TcpSolneDorHost
      {
         get { return (string)GetValue(CayugaServerProperty); }
         set { SetValue(CayugaServerProperty, value); }
      }

      public int TcpSolneDorPort
      {
         get { return (int)GetValue(CayugaPortProperty); }
         set { SetValue(CayugaPortProperty, value); }
      }

      public string SolneDorUser
      {
         get { return (string)GetValue(UserProperty); }
         set { SetValue(UserProperty, value); }
      }

      public string Password
      {
         get { return (string)GetValue(PasswordProperty); }
         set { SetValue(PasswordProperty, value); }
      }

      public string SolneDorProfile
      {
         get { return (string)GetValue(UserProfileProperty); }
         set { SetValue(UserProfileProperty, value); }
      }

      public string Description
      {
         get { return (string)GetValue(DescriptionProperty); }
         set { SetValue(DescriptionProperty, value); }
      }

      public bool IsActivated
      {
         get { return (bool)GetValue(IsActivatedProperty); }
         set { SetValue(IsActivatedProperty, value); }
      }

      public bool UseNAT
      {
         get { return (bool)GetValue(UseNATProperty); }
         set { SetValue(UseNATProperty, value); }
      }

      /// <summary>
      /// IgnoreModified is left set after construction; only the end of UpdateViewModel clears it,
      /// so any change made before the first load runs its hook with the flag still set.
      /// </summary>
      public AlarmWatchDogGeneralConfigPageViewModel()
      {
         IgnoreModified = true;
         PageCaption = Resource1.Common_General;
         IgnoreModified = true;
      }

      /// <summary>
      /// Loads the page from the entity. Each cast to AlarmWatchdogServerInfo throws
      /// InvalidCastException if LayerHeavyweightEntity holds any other type.
      /// </summary>
      public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
      {
         // Set before the base call, so any hooks fired by the base load and by the assignments
         // below run with IgnoreModified set.
         IgnoreModified = true;

         base.UpdateViewModel(entityAgent, ignoreModified);

         IsActivated = LayerHeavyweightEntity.Enabled;
         TcpHost = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).AlarmWatchdogTcpHost;
         TcpPort = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).AlarmWatchdogTcpPort;
         TcpSolneDorHost = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorHost;
         TcpSolneDorPort = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorPort;
         SolneDorProfile = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorProfile;
         SolneDorUser = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorUser;
         // Keeps the stored form; Password receives the result of AlarmWatchdogServerInfo.Decrypt
         // applied to it.
         _passwordCrypted = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorPass;
         Password = AlarmWatchdogServerInfo.Decrypt(this._passwordCrypted);

         Description = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorDescription;
         UseNAT = ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).NAT;

         // Negative stored ports are replaced with the registered defaults. An entity port of -1
         // shows as 12000, and a SolneDor port of -1 shows as 60000; zero and positive values pass
         // through unchanged. These writes still happen while IgnoreModified is set.
         if (TcpPort < 0)
            TcpPort = 12000;
         if (TcpSolneDorPort < 0)
            TcpSolneDorPort = 60000;

         // Cleared last, so only changes made after the load run their hooks with IgnoreModified
         // off.
         IgnoreModified = false;
      }

      /// <summary>
      /// Writes every page value back to the entity, with the same casts and the same cast failure
      /// as in UpdateViewModel. The password is stored as the output of
      /// AlarmWatchdogServerInfo.Encrypt on the current Password.
      /// </summary>
      public override void UpdateEntity(IEntityAgent entityAgent)
      {
         // Enabled lives on the base entity type; the remaining fields need the
         // AlarmWatchdogServerInfo cast.
         LayerHeavyweightEntity.Enabled = IsActivated;
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).AlarmWatchdogTcpHost = TcpHost;
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).AlarmWatchdogTcpPort = TcpPort;
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorHost = TcpSolneDorHost;
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorPort = TcpSolneDorPort;
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorProfile = SolneDorProfile;
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorUser = SolneDorUser;
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorPass = AlarmWatchdogServerInfo.Encrypt(Password);
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).NAT = UseNAT;
         ((AlarmWatchdogServerInfo)this.LayerHeavyweightEntity).SolneDorDescription = Description;
      }
   }
}
