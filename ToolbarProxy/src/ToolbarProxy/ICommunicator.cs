/*
 * An interface whose Guid attribute fixes its interface id, for passing a slice position by id, an
 * active layer id, status text and x, y, z mouse coordinates.
 */
using System;
using System.Runtime.InteropServices;

namespace ToolbarProxy
{
    [Guid("6738083B-AB13-4BDA-9D18-A058C2C27B49")]
    public interface ICommunicator
    {
         void moveSlice_(int guid, double position);

         void setActiveLayer(int guid);

         void statusMsg(string msg);

         void mouseInfoPos(double x, double y, double z);
    }
}
