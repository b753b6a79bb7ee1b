/*
 * Converts a DateTime to a Guid whose first eight bytes hold its ticks and whose other bytes are
 * zero, and reads those ticks back. The DateTime Kind is lost.
 */
using System;


namespace SignUSBToken
{
    public static class GuidExtensions
    {
        public static Guid ToGuid(this DateTime dt)
        {
            var bytes = BitConverter.GetBytes(dt.Ticks);
            Array.Resize(ref bytes, 16);
            return new Guid(bytes);
        }

        public static DateTime ToDateTime(this Guid guid)
        {
            Byte[] bytes = guid.ToByteArray();
            Array.Resize(ref bytes, 8);
            return new DateTime(BitConverter.ToInt64(bytes, 0));
        }
    }
}
