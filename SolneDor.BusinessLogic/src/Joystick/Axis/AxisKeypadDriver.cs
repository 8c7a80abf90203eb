/*
 * Driver for the Axis keypad that turns each press into a plain button event and also into virtual
 * button numbers. In the default mode, digit keys 0–9 build a number of up to three digits. The
 * number is sent on a third digit, on a non-digit key, or when a timer fires VirtualButtonTimeout
 * ms after the last digit. Non-digit keys become numbers from 1000 up. With
 * VirtualSequenceEnabled, presses go to a VirtualSequenceHandler instead. The timer callback and
 * the button events share _virtualFirstButton.
 */
using AxisJoystickModuleLib;
using SolneDor.Base;
using SolneDor.Base.Joystick;
using SolneDor.BusinessLogic.Joystick.Axis;
using System.Collections.Generic;
using System.Threading;

namespace SolneDor.BusinessLogic.Joystick.Axis
{
  sealed class AxisKeypadDriver : AxisDeviceDriver<AxisJoystickModuleLib.AxisKeyPad>
  {
    /// <summary>
    /// Milliseconds, read on every timer restart. The sequence handler received its own copy of the
    /// 1000 ms default at construction, so later changes do not reach it.
    /// </summary>
    internal long VirtualButtonTimeout { get; set; }

    internal bool VirtualSequenceEnabled { get; set; }

    private readonly Timer _virtualButtonTimer;

    private readonly VirtualSequenceHandler _virtualSequenceHandler;

    /// <summary>
    /// Digits typed so far as one number, or -1 when nothing is pending.
    /// </summary>
    private int _virtualFirstButton;

    readonly AxisTu9003ButtonTranslator _axisTu9003ButtonTranslator;

    private readonly bool _translateTU9003Buttons;

    internal AxisKeypadDriver(AxisJoystickModuleLib.AxisKeyPad nativeDevice) : base(nativeDevice)
    {
      Name = "Axis T8312 Keypad";
      VirtualButtonTimeout = 1000;
      _virtualFirstButton = -1;
      // Created stopped: a due time and period of -1 mean Timeout.Infinite.
      _virtualButtonTimer = new Timer(HandleVirtualButtonTimerElapsed, null, -1, -1);
      _virtualSequenceHandler = new VirtualSequenceHandler(new DefaultTimeService(), System.TimeSpan.FromMilliseconds(VirtualButtonTimeout), OnVirtualSequenceCompleted);
      _axisTu9003ButtonTranslator = new AxisTu9003ButtonTranslator();
      nativeDevice.ButtonDown += OnButtonDown;
      nativeDevice.ButtonUp += OnButtonUp;
      nativeDevice.Activate();
      InitializedSuccessfully = true;
    }

    protected override void Dispose(bool disposing)
    {
      NativeDevice.ButtonDown -= OnButtonDown;
      NativeDevice.ButtonUp -= OnButtonUp;
      NativeDevice.DeActivate();
      // Besides unhooking and deactivating the device, this releases the timer so no callback
      // fires later.
      _virtualButtonTimer.Dispose();
    }

    #region Overrides of AxisDeviceDriver

    public override JoystickConfiguration GetDefaultConfiguration()
    {
      var conf = base.GetDefaultConfiguration();
      conf.ProductID = "AxisT8312Keypad";
      conf.InstanceID = conf.ProductID + "_" + NativeDevice.Id;
      conf.VirtualButtonsAvailable = true;
      conf.NumberOfVirtualButtons = 1012;
      conf.VirtualSequenceAvailable = true;
      conf.VirtualButtonConfigurations = new List<JoystickButtonConfiguration>();
      return conf;
    }

    protected override void OnButtonDown(int axisDeviceId, int buttonId)
    {
      if (_translateTU9003Buttons) {
        buttonId = _axisTu9003ButtonTranslator.Translate(buttonId);
      }

      // The base raises the plain button event first; virtual handling then runs for the same
      // press.
      base.OnButtonDown(axisDeviceId, buttonId);
      HandleButtonDown(buttonId);
    }

    protected override void OnButtonUp(int axisDeviceId, int buttonId)
    {
      if (_translateTU9003Buttons) {
        buttonId = _axisTu9003ButtonTranslator.Translate(buttonId);
      }

      base.OnButtonUp(axisDeviceId, buttonId);
    }

    #endregion

    private void HandleButtonDown(int buttonId)
    {
      if (!VirtualSequenceEnabled)
      {
        if (_virtualFirstButton < 0)
        {
          // Only keys 0–9 can start a number; the timer gives the user VirtualButtonTimeout ms to
          // type the next digit.
          if (buttonId < 10)
          {
            _virtualFirstButton = buttonId;
            ChangeVirtualButtonTimer();
          }
          else
          {
            // With nothing pending, a non-digit key is sent at once; for example, key 12 becomes
            // 1002.
            StopVirtualButtonTimer();
            OnVirtualButtonPress(TranslateButton(buttonId));
          }
        }
        else
        {
          StopVirtualButtonTimer();
          if (buttonId < 10)
          {
            // Keys 4 then 2 give 42, which is below 100, so the timer restarts. A timeout then
            // sends 42, while a third digit 7 gives 427 and sends it immediately.
            _virtualFirstButton = _virtualFirstButton * 10 + buttonId;
            if (_virtualFirstButton < 100)
            {
              ChangeVirtualButtonTimer();
            }
            else
            {
              OnVirtualButtonPress(_virtualFirstButton);
              _virtualFirstButton = -1;
            }
          }
          else
          {
            // A non-digit key first sends the pending number and then its own value; keys 4 then
            // 10 send 4 and then 1000.
            OnVirtualButtonPress(_virtualFirstButton);
            OnVirtualButtonPress(TranslateButton(buttonId));
            _virtualFirstButton = -1;
          }
        }
      }
      else
      {
        _virtualSequenceHandler.ButtonDown(buttonId);
      }
    }

    private void ChangeVirtualButtonTimer()
    {
      // Both due time and period are set, but the callback stops the timer first, so it fires once
      // per restart.
      _virtualButtonTimer.Change(VirtualButtonTimeout, VirtualButtonTimeout);
    }

    private void StopVirtualButtonTimer()
    {
      _virtualButtonTimer.Change(-1, -1);
    }

    private int TranslateButton(int original)
    {
      // Digits keep their value. Key 10 maps to 999 + 1 = 1000 and key 11 to 1001, above the
      // 0..999 that digit entry can produce.
      if (original <= 9)
        return original;
      return 999 + (original - 9);
    }

    private void HandleVirtualButtonTimerElapsed(object state)
    {
      StopVirtualButtonTimer();
      // In sequence mode the timer has no effect and any pending digits are left unchanged.
      if (!VirtualSequenceEnabled)
      {
        if (_virtualFirstButton >= 0)
        {
          OnVirtualButtonPress(_virtualFirstButton);
          _virtualFirstButton = -1;
        }
      }
    }

    /// <summary>
    /// Edits the ButtonNumber values of the given configuration in place and only when it has 112
    /// virtual buttons; any other count leaves the configuration untouched.
    /// </summary>
    public void UpdateConfiguration(JoystickConfiguration conf)
    {
      //Workaround due to hanging controls
      if (conf.NumberOfVirtualButtons == 112)
      {
        //Our LIB only supports number up to 99
        foreach (JoystickButtonConfiguration vButtonConfig in conf.VirtualButtonConfigurations)
        {
          // For example, 105 becomes 1005; numbers up to 99 stay as they are.
          if (vButtonConfig.ButtonNumber > 99)
            vButtonConfig.ButtonNumber += 900; //Move 1xx to 10xx so we don't have any problems
        }
      }
    }
  }

}
