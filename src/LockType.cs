/*
 * Lists the lock kinds, with zero kept for an undefined lock.
 */
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Common
{
    public enum LockType
    {
        Undefined = 0,
        Shared,
        Exclusive
    };
}
