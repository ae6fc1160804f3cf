/*
 * Implements ICommunicator by forwarding each incoming call (slice move, layer activation, status
 * message, cursor position) to the matching delegate registered on CommunicatorSingleton.
 */
namespace ToolbarProxy
{
  public class Communicator : ICommunicator
  {
    public Communicator()
    {
    }

    public void moveSlice_(int guid, double position)
    {
      // When no handler is registered, the call is dropped without an error.
      if (CommunicatorSingleton.Instance().MoveSliceHandler != null)
      {
        CommunicatorSingleton.Instance().MoveSliceHandler(guid, position);
      }
    }

    public void setActiveLayer(int guid)
    {
      if (CommunicatorSingleton.Instance().ActivateLayerHandler != null)
      {
        CommunicatorSingleton.Instance().ActivateLayerHandler(guid);
      }
    }

    public void statusMsg(string msg)
    {
      if (CommunicatorSingleton.Instance().StatusMsgHandler != null)
        CommunicatorSingleton.Instance().StatusMsgHandler(msg);
    }

    public void mouseInfoPos(double x, double y, double z)
    {
      if (CommunicatorSingleton.Instance().MouseInfoPosHandler != null)
        CommunicatorSingleton.Instance().MouseInfoPosHandler( x,  y,  z);
    }
  }
}
