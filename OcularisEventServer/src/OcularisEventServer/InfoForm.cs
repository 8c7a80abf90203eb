using System;
using System.Drawing;
using System.Windows.Forms;

namespace OcularisEventServer
{
  /// <summary>
  /// The server's debug window (setting showDebugGUI): the status lines the COM objects report, the
  /// client that created the proxy module and the state of the base connection. One window a process;
  /// lines may come from any thread.
  /// </summary>
  public class InfoForm : Form
  {
    private const int kMaxLines = 1000;
    private static InfoForm sInstance;
    private static readonly object sLock = new object();

    private readonly ListBox mStatus = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
    private readonly Label mCaller = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20 };
    private readonly Label mConnection = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20, Text = "Base: not connected" };

    private InfoForm()
    {
      Text = "OcularisEventServer";
      ClientSize = new Size(640, 400);
      Controls.Add(mStatus);
      Controls.Add(mConnection);
      Controls.Add(mCaller);
    }

    public static InfoForm getInstance()
    {
      lock (sLock)
      {
        if (sInstance == null)
          sInstance = new InfoForm();
        return sInstance;
      }
    }

    public void showStatus(string status)
    {
      OnUiThread(() =>
      {
        mStatus.Items.Add(DateTime.Now.ToString("HH:mm:ss.fff ") + status);
        if (mStatus.Items.Count > kMaxLines)
          mStatus.Items.RemoveAt(0);
      });
    }

    public void showCallerExec(string callerExec)
    {
      OnUiThread(() => mCaller.Text = "Client: " + callerExec);
    }

    public void showConnectionStatus(bool connected, bool baseConnection)
    {
      OnUiThread(() =>
      {
        mConnection.Text = (baseConnection ? "Base: " : "NVR: ") + (connected ? "connected" : "not connected");
        mConnection.ForeColor = connected ? Color.DarkGreen : Color.DarkRed;
      });
    }

    private void OnUiThread(Action action)
    {
      if (IsHandleCreated && InvokeRequired)
        BeginInvoke(action);
      else
        lock (sLock) action();
    }
  }
}
