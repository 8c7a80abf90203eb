/*
 * Provides one lazily created shared PTZ manager, built and initialized under a lock so concurrent
 * first calls create only one, plus fresh initialized managers that are not shared.
 */
namespace SolneDor.BusinessLogic
{
  public class PTZManagerFactory
  {
    private static PTZManager Instance;
    static private readonly object InstanceLock = new object();

    public static PTZManager GetInstance()
    {
      lock (InstanceLock)
      {
        if (Instance == null)
        {
          Instance = new PTZManagerImpl();
          ((PTZManagerImpl)Instance).Init();
        }
      }

      return Instance;
    }

    public static PTZManager GetNewInstance()
    {
      PTZManagerImpl instance = new PTZManagerImpl();
      instance.Init();
      return instance;
    }
  }
}
