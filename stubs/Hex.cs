// Part of the platform stand-in: bytes written and read as hex text ("03 00 02"), the form in which
// the stand-in's field network and its devices' action data are typed and shown.
using System;

namespace Dalvelia.Monitor.Frame
{
    public class Hex
    {
        public static byte[] Parse(string text)
        {
            string[] parts = text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] data = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                data[i] = Convert.ToByte(parts[i], 16);
            return data;
        }
        public static string ToText(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", " ");
        }
    }
}
