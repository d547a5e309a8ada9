/*
 * Names the three kinds of programmer connection as enum values.
 */
using System.Xml.Serialization;

namespace BelteLor
{
    public enum ProgrammerType
    {
        EvvefenUsb,
        Parallel,
        FTDI
    }
}
