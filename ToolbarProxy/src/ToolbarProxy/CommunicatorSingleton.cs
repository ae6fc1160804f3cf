/*
 * Keeps one process-wide instance that stores a single delegate for each kind of event, so
 * Communicator can reach the handlers without knowing who registered them.
 */
using System.Diagnostics;

namespace ToolbarProxy
{
  public class CommunicatorSingleton
  {
    private MoveSlice moveSliceHandler;
    private ActivateLayer activateLayerHandler;
    private StatusMsg statusMsgHandler;
    private MouseInfoPos mouseInfoPosHandler;

    /// <summary>
    /// Created eagerly by the static initializer, so Instance() never returns null and always
    /// returns the same object.
    /// </summary>
    private static CommunicatorSingleton instance = new CommunicatorSingleton();

    public static CommunicatorSingleton Instance()
    {
      return instance;
    }

    public MoveSlice MoveSliceHandler
    {
      set
      {
        Trace.WriteLine("Communicator: setting moveSliceHandler");
        // Assignment replaces any earlier handler instead of adding to it, so only the last
        // registered delegate is called; assigning null unregisters it.
        moveSliceHandler = value;
      }

      get 
      {
        return moveSliceHandler; 
      }
    }

    public ActivateLayer ActivateLayerHandler
    {
      set
      {
        Trace.WriteLine("Communicator: setting activateLayerHandler");
        activateLayerHandler = value;
      }

      get
      {
        return activateLayerHandler;
      }
    }

    public StatusMsg StatusMsgHandler
    {
      get
      {
        return statusMsgHandler;
      }

      set
      {
        statusMsgHandler = value;  
      }
    }

    public MouseInfoPos MouseInfoPosHandler
    {
      get
      {
        return mouseInfoPosHandler;
      }

      set
      {
        mouseInfoPosHandler = value;  
      }
    }

    public delegate void MoveSlice(int guid, double position);
    public delegate void ActivateLayer(int guid);
    public delegate void StatusMsg(string msg);
    public delegate void MouseInfoPos(double x, double y, double z);
  }
}
