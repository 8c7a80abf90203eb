using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
/// <summary>
/// The GND.
/// </summary>
namespace SolneDor.ConfigurationUI.ViewModels.GND
{
    /// <summary>
    /// Implements a gnd port view model.
    /// </summary>
    /// <typeparam name="TPort">Type of the port.</typeparam>
   public abstract class GNDPortViewModel<TPort> : INotifyPropertyChanged
       where TPort: HeavyweightEntity, IGNDPort, new ()
   {
       #region private fields

       /// <summary>
       /// The port number.
       /// </summary>
       private int _number;

       /// <summary>
       /// true if this object is enabled.
       /// </summary>
       private bool _isEnabled;

       /// <summary>
       /// The name.
       /// </summary>
       private string _name = string.Empty;
       
       /// <summary>
       /// The protocol.
       /// </summary>
       private int _protocol;

       /// <summary>
       /// The connect to.
       /// </summary>
       private string _connectTo = string.Empty;

       /// <summary>
       /// The port.
       /// </summary>
       private int _port;

       /// <summary>
       /// The user.
       /// </summary>
       private string _user = string.Empty;

       /// <summary>
       /// The password.
       /// </summary>
       private string _password = string.Empty;

       /// <summary>
       /// The type.
       /// </summary>
       private int _type;

       /// <summary>
       /// The text.
       /// </summary>
       private string _text = string.Empty;

       /// <summary>
       /// true if delete.
       /// </summary>
       private bool _delete;

       /// <summary>
       /// The trigger.
       /// </summary>
       private TPort _trigger;

       #endregion

       #region properties

       /// <summary>
       /// true if is new.
       /// </summary>
       public bool IsNew { get; private set; }

       /// <summary>
       /// true if is changed.
       /// </summary>
       public bool IsChanged { get; protected set; }

       /// <summary>
       /// Gets the trigger.
       /// </summary>
       public TPort Trigger
       {
           get
           {
               return _trigger;
           }
           private set
           {
               if (Equals(_trigger, value))
               {
                   return;
               }

               _trigger = value;
               OnPropertyChanged(nameof(Trigger));
           }
       }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        public int Number
       {
           get
           {
               return _number;
           }
           set
           {
               if (value != _number)
               {
                   _number = value;
                   OnPropertyChanged(nameof(Number));
               }
           }
       }

        /// <summary>
        /// Gets or sets the enabled.
        /// </summary>
        /// <value>
        /// The enabled.
        /// </value>
        public bool Enabled
       {
           get
           {
               return _isEnabled;
           }
           set
           {
               if (value != _isEnabled)
               {
                   _isEnabled = value;
                   OnPropertyChanged(nameof(Enabled));
               }
           }
       }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
       {
           get
           {
               return _name;
           }
           set
           {
               if (value != _name)
               {
                   _name = value;
                   OnPropertyChanged(nameof(Name));
               }
           }
       }

        /// <summary>
        /// Gets or sets the protocol.
        /// </summary>
        /// <value>
        /// The protocol.
        /// </value>
        public int Protocol
       {
           get
           {
               return _protocol;
           }
           set
           {
               if (value != _protocol)
               {
                   _protocol = value;
                   OnPropertyChanged(nameof(Protocol));
               }
           }
       }

        /// <summary>
        /// Gets or sets the connect to.
        /// </summary>
        /// <value>
        /// The connect to.
        /// </value>
        public string ConnectTo
       {
           get
           {
               return _connectTo;
           }
           set
           {
               if (value != _connectTo)
               {
                   _connectTo = value;
                   OnPropertyChanged(nameof(ConnectTo));
               }
           }
       }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public int Port
       {
           get
           {
               return _port;
           }
           set
           {
               if (value != _port)
               {
                   _port = value;
                   OnPropertyChanged(nameof(Port));
               }
           }
       }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public string User
       {
           get
           {
               return _user;
           }
           set
           {
               if (value != _user)
               {
                   _user = value;
                   OnPropertyChanged(nameof(User));
               }
           }
       }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password
       {
           get
           {
               return _password;
           }
           set
           {
               if (value != _password)
               {
                   _password = value;
                   OnPropertyChanged(nameof(Password));
               }
           }
       }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public int Type
       {
           get
           {
               return _type;
           }
           set
           {
               if (value != _type)
               {
                   _type = value;
                   OnPropertyChanged(nameof(Type));
               }
           }
       }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
       {
           get
           {
               return _text;
           }
           set
           {
               if (value != _text)
               {
                   _text = value;
                   OnPropertyChanged(nameof(Text));
               }
           }
       }

        /// <summary>
        /// Gets or sets the delete.
        /// </summary>
        /// <value>
        /// The delete.
        /// </value>
        public bool Delete
       {
           get
           {
               return _delete;
           }
           set
           {
               if (value != _delete)
               {
                   _delete = value;
                   OnPropertyChanged(nameof(Delete));
               }
           }
       }

       #endregion

       #region constructor

       /// <summary>
       /// Initializes a new instance of the <see cref="GNDPortViewModel{TPort}"/> class.
       /// </summary>
       protected GNDPortViewModel()
       {
            // Properties are assigned through their setters. No PropertyChanged handler can be
            // attached yet, so none of these marks the view model as changed.
            Trigger = null;
            IsNew = true;
            Enabled = false;
            Protocol = 0;
            ConnectTo = string.Empty;
            // New ports start on port 80, and nothing else is connected or enabled.
            Port = 80;
            User = string.Empty;
            Password = string.Empty;
            Type = 0;
            Text = string.Empty;
            IsChanged = false;
       }

       /// <summary>
       /// Initializes a new instance of the <see cref="GNDPortViewModel{TPort}"/> class.
       /// </summary>
       /// <param name="number"> The port number.</param>
       protected GNDPortViewModel(int number)
            : this()
        {
            Number = number;
       }

       #endregion

       #region methods

       /// <summary>
       /// from trigger.
       /// </summary>
       /// <param name="trigger"> The trigger.</param>
       public virtual void FromTrigger(TPort trigger)
       {
           // The loaded entity is kept in Trigger, so ToTrigger later writes into this same
           // instance instead of building a new one.
           IsNew = false;
           
           Trigger = trigger;
           
           Enabled = trigger.Enabled;
           Name = trigger.Name;
           ConnectTo = trigger.ConnectTo;
           Port = trigger.ListenerPort;
           User = trigger.User;
           Password = trigger.Password;

           // Only an exact, case-sensitive "ASCII" selects text mode. Any other ValueType,
           // including null, is treated as hex (1).
           Type = "ASCII".Equals(trigger.ValueType) ? 0 : 1;

           // Type is 0 or 1 at this point, so exactly one branch fills Text.
           switch (Type)
           {
               case 0:
                   Text = trigger.ValueASCII;
                   break;
               case 1:
                   // The hex payload is edited as a string. ToTrigger parses it back with
                   // StringToByteArrayHex.
                   Text = StringUtils.ByteArrayToStringHex(trigger.ValueHEX);
                   break;
           }

           // The setters above mark the model as changed once the view is bound, so loading must
           // clear the flag last.
           IsChanged = false;
       }
       /// <summary>
       /// to trigger.
       /// </summary>
       /// <returns>
       /// trigger.
       /// </returns>
       public virtual TPort ToTrigger()
        {
            // A port without a loaded entity gets a fresh one with ID -1. SaveConfiguration treats
            // -1 as "not stored yet" and assigns a real ID.
            if (Trigger == null)
            {
                TPort trigger = new TPort();
                trigger.ID = -1;
                Trigger = trigger;
            }

            Trigger.Enabled = Enabled;
            Trigger.Name = Name;
            Trigger.ConnectTo = ConnectTo;
            Trigger.ListenerPort = Port;
            Trigger.User = User;
            Trigger.Password = Password;

            // Only the payload for the selected type is kept and the other is cleared. A Type
            // outside 0 and 1 leaves ValueType and both payloads as they were.
            switch (Type)
            {
                case 0:
                    Trigger.ValueType = "ASCII";
                    Trigger.ValueASCII = Text;
                    Trigger.ValueHEX = new byte[0];
                    break;
                case 1:
                    Trigger.ValueType = "HEX";
                    Trigger.ValueASCII = string.Empty;
                    Trigger.ValueHEX = StringUtils.StringToByteArrayHex(Text);
                    break;
            }

            // This returns the instance held in Trigger, so repeated calls keep updating the same
            // entity.
            return Trigger;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
       {
           // IsChanged is only set while someone listens to PropertyChanged. Changes made before
           // the view binds do not count as edits.
           if (PropertyChanged != null)
           {
               IsChanged = true;
               PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
           }
       }
       #endregion

       public event PropertyChangedEventHandler PropertyChanged;
   }
}
