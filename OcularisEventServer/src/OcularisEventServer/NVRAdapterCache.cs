/*
 * Keeps one process-wide Ocularis adapter connection that COM clients share. Login stores
 * credentials, and Connect creates a fresh OCAdapter and logs it in. AddNVR can instead park an
 * adapter object supplied by a client, together with a creator token. GetNVR hands that parked
 * object back, and clears the cache when a different nonzero token asks for it. The camera, alert
 * and trigger accessors all read through the INVRAdapter view of whatever adapter is held.
 * Initialise is the common reset: it runs at construction and after a failed login, and it turns
 * caching back on.
 */
using System;
using System.Linq;
using Ocularis;
using System.Runtime.InteropServices;

namespace OcularisEventServer
{
/// <summary>
/// The CLSID here must match ClassId below, because the class factory accepts ClassId as a
/// requested IID and Program registers the factory under it.
/// </summary>
[Guid("A1C64B88-1820-499C-8323-8FE12E1C0105")]
[ComVisible(true)]
[ProgId("OcularisEventServer.NVRAdapterCache")]
[ClassInterface(ClassInterfaceType.None)]
public class NVRAdapterCache : ocul2sym.INVRAdapterCache
{
  internal const string ClassId = "A1C64B88-1820-499C-8323-8FE12E1C0105";

  /// <summary>
  /// Created once when the type initialises; getInstance returns this object, so every client
  /// served by the factory works on the same cached adapter and credentials.
  /// </summary>
  private static NVRAdapterCache m_NVRAdapterCache = new NVRAdapterCache();
  /// <summary>
  /// Non-null after a successful Connect, or after an AddNVR of an object implementing INVRAdapter;
  /// the accessors below return failure values while it is null.
  /// </summary>
  private Ocularis.INVRAdapter m_iNVRAdapter;
  /// <summary>
  /// Set only by Connect, never by AddNVR; GetCameraCount and RefreshNVRAdapter need it.
  /// </summary>
  private OCAdapter.OCAdapter m_OCAdapter;
  private Ocularis.ISimpleNVRInterface m_iSimpleNVRInterface;
  private string m_IPAddress;
  private string m_UserName;
  private string m_Password;
  private int m_baseLoginType;
  private int m_BaseTimeOut;
  private bool m_Connected;
  private bool m_UseCachedAdapter;
  /// <summary>
  /// Token of the client that added the cached adapter; zero means no owner, and GetNVR resets the
  /// cache only for a nonzero token that differs from the caller's.
  /// </summary>
  private long m_CreatedByToken;

  /// <summary>
  /// Initialise here turns caching on before any client call reaches the singleton.
  /// </summary>
  public NVRAdapterCache()
  {
    InfoForm.getInstance().showStatus("CREATING instance of NVRAdapterCache singleton...");
    Initialise();
  }

  /// <summary>
  /// Logs out through Disconnect when the runtime finalizes the singleton.
  /// </summary>
  ~NVRAdapterCache()
  {
    Disconnect();
    InfoForm.getInstance().showStatus("DISPOSING of instance of NVRAdapterCache singleton...");
  }

  public bool Login(
     string		ipAddress,
     string		userName,
     string		password,
     int		baseLoginType,
     int		baseTimeout
     )
  {
    // Missing credentials are rejected before any stored state is touched, so the previous
    // connection parameters remain.
    if (string.IsNullOrEmpty(ipAddress) || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
    {
      return false;
    }

    // store connection parameters locally
    m_IPAddress = ipAddress;
    m_UserName = userName;
    m_Password = password;
    m_baseLoginType = baseLoginType;
    m_BaseTimeOut = baseTimeout;

    // Each Login builds a new adapter through Connect; the result is true only when the Ocularis
    // login reports Success.
    return Connect();

  }


 /// <summary>
 /// Called during RegAsm registration; the error is shown and rethrown so registration reports the
 /// failure.
 /// </summary>
 [ComRegisterFunction]
  public static void Register(Type t)
  {
    try
    {
      COMHelper.RegasmRegisterLocalServer(t);
    }
    catch (Exception e)
    {
      InfoForm.getInstance().showStatus(e.Message);
      throw;
    }
  }

  /// <summary>
  /// This function adds COM object to the cache
  /// </summary>
  /// <param name="iunknown"></param>
  public void AddNVR(
      Object iunknown,
      int createdByToken)
  {
    // When caching is off, the supplied object is ignored and the previous cache stays.
    if (m_UseCachedAdapter)
    {
      // store NVR object pointer locally
      m_iNVRAdapter = iunknown as INVRAdapter;
      // Both casts use as, so an object lacking either interface leaves that field null instead of
      // throwing.
      m_iSimpleNVRInterface = iunknown as ISimpleNVRInterface;
      m_CreatedByToken = createdByToken;
    }
  }

  public static NVRAdapterCache getInstance()
  {
    InfoForm.getInstance().showStatus("NVRAdapterCache::getInstance.... "+m_NVRAdapterCache);
	
    return m_NVRAdapterCache;
  }

  /// <summary>
  /// Example: after AddNVR(obj, 5), GetNVR(5, out x) yields obj, while GetNVR(7, out x) finds token
  /// 5 differs, resets through Initialise and yields null; with caching off it yields null.
  /// </summary>
  public void GetNVR(int createdByToken, out Object iunknown)
  {
    // Blocks on the wait handle shared with OcuProxyModule before reading the cached fields.
    OcuProxyModule.s_NVRAdapterCacheLock.WaitOne();
    // if caching is enable, return the cached NVRAdapter reference
    if (m_UseCachedAdapter)
    {
      if ((m_iNVRAdapter != null) && (m_CreatedByToken != 0) && (m_CreatedByToken != createdByToken))
      {
        Initialise();
      }
      // return cached NVR object pointer
      iunknown = m_iNVRAdapter;
    }
    // or return null
    else iunknown = null;
  }

  /// <summary>
  /// Refreshes the camera list through OCAdapter, then counts through INVRAdapter; -1 means no
  /// adapter, which distinguishes it from a connection with zero cameras.
  /// </summary>
  public int GetCameraCount()
  {
    int retVal = -1;
    if(m_OCAdapter != null && m_iNVRAdapter != null)
      {
        m_OCAdapter.UpdateAllCameras();
        retVal = m_iNVRAdapter.Cameras().Count();
        InfoForm.getInstance().showStatus("Updated Camera list, count=" + retVal);

	    // Logs each camera's display name; Cameras() is fetched again for every index.
	    for (int i=0;i<retVal;i++)
	    {
      	  InfoForm.getInstance().showStatus("Camera "+i+": "+m_iNVRAdapter.Cameras().ElementAt(i).GetDisplayName());
    	}
      }
    InfoForm.getInstance().showStatus("NVRAdapterCache: GetCameraCount() = " + retVal);
    return retVal;
  }

  public bool GetCamera(out Object iCamera, int index)
  {
    bool retVal = false;
    iCamera = null;
    // Index must lie in [0, count): with 3 cameras, indexes 0 to 2 can succeed, while 3 or -1
    // return false with iCamera null. Unlike GetCameraCount, this does not refresh the list first.
    if ((m_iNVRAdapter != null) && (index < m_iNVRAdapter.Cameras().Count()) && (index >= 0))
    {
      InfoForm.getInstance().showStatus("NVRAdapterCache: Getting camera " + index);
      iCamera = m_iNVRAdapter.Cameras().ElementAt(index);
      if (iCamera == null) InfoForm.getInstance().showStatus("iCamera == null");
      else retVal = true;
    }
    InfoForm.getInstance().showStatus("NVRAdapterCache: GetCamera(" + index + ") = " + retVal);
    return retVal;
  }

  /// <summary>
  /// -1 signals no adapter, so GetAlert's range check then fails for every index.
  /// </summary>
  public int GetAlertCount()
  {
    int retVal = -1;
    if ((m_iNVRAdapter != null))
    {
      retVal = m_iNVRAdapter.Alerts().Count();
    }
    return retVal;
  }

  public bool GetAlert(out Object iAlert, int index)
  {
    bool retVal = false;
    iAlert = null;
    if ((m_iNVRAdapter != null) && (index >= 0) && (index < GetAlertCount()))
    {
      iAlert = m_iNVRAdapter.Alerts().ElementAt(index);
      retVal = true;
    }
    return retVal;
  }

  public int GetTriggerCount()
  {
    int retVal = -1;
    if ((m_iNVRAdapter != null))
    {
      retVal = m_iNVRAdapter.Triggers().Count();
    }
    return retVal;
  }

  public bool GetTrigger(out Object iTrigger, int index)
  {
    bool retVal = false;
    iTrigger = null;

    if ((m_iNVRAdapter != null) && (index >= 0) && (index < GetTriggerCount()))
    {
      iTrigger = m_iNVRAdapter.Triggers().ElementAt(index);
      retVal = true;
    }
    return retVal;
  }

  /// <summary>
  /// An out-of-range index or a missing adapter makes this do nothing, and nothing is reported to
  /// the caller.
  /// </summary>
  public void FireTrigger(int index)
  {
    ITrigger trigger = null;

    if ((m_iNVRAdapter != null) && (index >=0) && (index < GetTriggerCount()))
    {
      trigger = m_iNVRAdapter.Triggers().ElementAt(index);
      trigger.Trigger();
    }
  }

  /// <summary>
  /// Compares IDs with ordinal string equality and fires only the first match; false means either
  /// no adapter or no match.
  /// </summary>
  public bool FireTriggerById(string id)
  {
    bool retVal = false;
    if((m_iNVRAdapter != null))
    {
      foreach (ITrigger t in m_iNVRAdapter.Triggers())
      {
        if (t.GetID() == id)
        {
          t.Trigger();
          retVal = true;
          break;
        }
      }
    }
    return retVal;
  }

  /// <summary>
  /// False when no OCAdapter exists or the refresh throws; the exception is shown rather than
  /// passed to the COM caller.
  /// </summary>
  public bool RefreshNVRAdapter()
  {
    bool retVal = false;

    try
    {
      if (m_OCAdapter != null)
      {
        m_OCAdapter.RefreshAdapter();
        retVal = true;
      }
    }
    catch (System.Exception ex)
    {
      InfoForm.getInstance().showStatus("Exception caught in NVRAdapterCache RefreshNVRAdapter " + ex.Message);
    }

    return retVal;
  }

  #region private methods
  /// <summary>
  /// This accually logs in with the the connection parameters
  /// </summary>
  private bool Connect()
  {
    // Creates a new OCAdapter and logs in with the stored parameters; baseLoginType is cast
    // straight to Ocularis.Authentication, so its integer must be one of that enum's values.
    bool retVal = false;

    // allocation of adapter (dev code)
    m_OCAdapter = new OCAdapter.OCAdapter();

    if (null != m_OCAdapter)
    {
      m_iSimpleNVRInterface = (Ocularis.ISimpleNVRInterface)m_OCAdapter;
      m_iNVRAdapter = (Ocularis.INVRAdapter)m_OCAdapter;
      if ((null != m_iNVRAdapter) && (null != m_iSimpleNVRInterface))
      {
        // log in
        string time = DateTime.Now.ToString("HH:mm:ss.fff tt");
        InfoForm.getInstance().showStatus("NVRAdapterCache::Connect - Logging in to Ocularis server at "+time);

        Ocularis.LoginResult loginResult= default(Ocularis.LoginResult);
        loginResult = m_iNVRAdapter.Login(m_IPAddress, m_UserName, m_Password, (Ocularis.Authentication)m_baseLoginType, new TimeSpan(m_BaseTimeOut));
        if (loginResult != Ocularis.LoginResult.Success)
        {
          InfoForm.getInstance().showStatus("NVRAdapterCache::Connect - Failed to log in to Ocularis server.");
          // Initialise drops the adapter that failed to log in, so callers then see null
          // interfaces and -1 counts.
          Initialise();
        }
        else
        {
          time = DateTime.Now.ToString("HH:mm:ss.fff tt");
          InfoForm.getInstance().showStatus("NVRAdapterCache::Connect - Successfully logged in to the Ocularis server at "+time);

          // Set true only here and cleared by Initialise; clients can also overwrite it through
          // the Connected property.
          m_Connected = true;
          retVal = true;
        }
      }
      else
      {
        InfoForm.getInstance().showStatus("NVRAdapterCache::Connect - Failed to obtain INVRAdapter.");
        Initialise();
      }
    }
    else
    {
      InfoForm.getInstance().showStatus("NVRAdapterCache::Connect - Failed to allocate OCAdapter.OCAdapte.");
    }

    return retVal;
  }

  /// <summary>
  /// Disconnect from the Ocularis server if required
  /// </summary>
  private void Disconnect()
  {
    // Logs out only when an INVRAdapter is held; m_OCAdapter is cleared either way.
    if (m_iNVRAdapter != null)
    {
      InfoForm.getInstance().showStatus("NVRAdapterCache::Disconnect - Logging out of Ocularis server");
      m_iNVRAdapter.Logout();
      m_iNVRAdapter = null;
    }
    m_OCAdapter = null;
  }


  /// <summary>
  /// Initialise local variables
  /// </summary>
  private void Initialise()
  {
    // Clears every cached reference and the owner token and re-enables caching; it does not log
    // the old adapter out.
    InfoForm.getInstance().showStatus("NVRAdapterCache::Initialise....");
    m_iNVRAdapter = null;
    m_OCAdapter = null;
    m_iSimpleNVRInterface = null;
    m_Connected = false;
    m_UseCachedAdapter = true;
    m_CreatedByToken = 0;
  }
  #endregion
  /// <summary>
  /// Hands out the OCAdapter created by Connect, or null when none is held.
  /// </summary>
  public void GetOCAdaptor(out Object iunknown)
  {
    iunknown = m_OCAdapter;
  }


  public bool Connected
  {
    get { return m_Connected; }
    set { m_Connected = value; }
  }

  /// <summary>
  /// Setting false makes AddNVR ignore new objects and GetNVR return null; the next Initialise sets
  /// it back to true.
  /// </summary>
  public bool UseCachedAdapter
  {
    get { return m_UseCachedAdapter; }
    set { m_UseCachedAdapter = value; }
  }
}
}
