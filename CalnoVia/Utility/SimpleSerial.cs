/*
 * Checks a serial number against an instance key. The serial must be 29 characters long. It is
 * uppercased, letter O becomes zero and dashes are removed. Its first 20 characters are summed
 * with signs chosen by the instance key, and the next five must match the digits of that sum times
 * a value derived from a checksum of the key.
 */
using System;
using System.Text;

namespace CalnoVia.Utility
{
    public sealed class SimpleSerial
    {
        /// <summary>
        /// GetEncoding(1252) is requested only after TextDecoder.RegisterCodePages has run; the
        /// encoding turns the instance key into bytes for the checksum.
        /// </summary>
        private static readonly Encoding encoding = GetEncoding();
        const string kDigitPad = "SGIQR";
        const int kSerialNumberLength = 29;
        private static Encoding GetEncoding()
        {
            //https://msdn.microsoft.com/en-us/library/system.text.codepagesencodingprovider(v=vs.110).aspx
            TextDecoder.RegisterCodePages();
            return Encoding.GetEncoding(1252);
        }
        public static bool ValidateKey(string serialNumber, string instanceKey)
        {
            if(serialNumber.Length != kSerialNumberLength) {
                return false;
            }

            instanceKey = instanceKey.ToUpper();

            int instanceKeyValue = GetInstanceKeyValue(instanceKey);

            serialNumber = serialNumber.ToUpper().Replace('O', '0'); // OLetter to Zero
            serialNumber = serialNumber.Replace("-", "");

            int sum = 0;
            // Each character scores its 1-based position in the character table, or 0 if absent.
            // The key's character at the same position decides subtract or add. Past the key's
            // end, even positions subtract and odd ones add.
            for(int i = 0; i < 20; i++) {
                int sn = GetCharacterValue(serialNumber[i]);
                if(i < instanceKey.Length) {
                    if(GetPlusMinus(instanceKey[i])) {
                        sum -= sn;
                    } else {
                        sum += sn;
                    }
                } else {
                    if((i % 2) == 0) {
                        sum -= sn;
                    } else {
                        sum += sn;
                    }
                }
            }
            sum = Math.Abs(sum);
            sum = sum * instanceKeyValue;

            // The product's digits, padded with kDigitPad letters when there are fewer than five,
            // must equal the five characters after the first 20. Example: sum 12 and key value 30
            // give 360, padded to 360SGIQR, so the check part must be 360SG.
            string sn2 = sum.ToString() + kDigitPad;
            return sn2.Substring(0, 5) == serialNumber.Substring(20, 5);
        }
        private static int GetInstanceKeyValue(string instanceKey)
        {
            // The absolute checksum is reduced modulo 8196 and multiplied by 10, giving a multiple
            // of 10 from 0 to 81950.
            return (Math.Abs((int)CalnoVia.Text.Crc32.Compute(encoding.GetBytes(instanceKey))) % 8196) * 10;
        }

        private static bool GetPlusMinus(char value)
        {
            return ("ACEGIKMOQSUWY13579@".IndexOf(value)!=-1);
        }
        private static int GetCharacterValue(char value)
        {
            return "QBGHTM23I1A4CPX6JNSU7OY@K5L.Z08RF9VWDE'".IndexOf(value)+1;
        }
    }
}
