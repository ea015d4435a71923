/*
 * Describes one installation's device and client details for serialization, and derives a
 * SecurityId from its dynamic key plus a supplied static key. VersionConverter writes Version as a
 * string. SecurityId is never serialized and stays null until GenerateSecurityId runs with both
 * keys non-empty.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GardeLor.App.Core.Shared.Json;

namespace GardeLor.App.Core.Model
{
    public class RuntimeInstance
    {
        public RuntimeInstance()
        {
        }
        
        public RuntimeInstance(Guid instanceId)
        {
            RuntimeInstanceId = instanceId;
        }
        
        public Guid RuntimeInstanceId { get; set; }
        public double ScreenWidth { get; set; }
        public double ScreenHeight { get; set; }
        public double? ScreenDiagonal { get; set; }
        public string DeviceType { get; set; }
        public string SystemVersion { get; set; }
        public PlatformEnum Platform { get; set; }
        public string PushRegistration { get; set; }
        [JsonConverter(typeof(VersionConverter))]
        public Version Version { get; set; }
        public string Language { get; set; }

        [HideFromBackend]
        public string DynamicKey { get; set; }
        
        [JsonIgnore]
        public string SecurityId { get; private set; }

        public void GenerateSecurityId(string staticKey)
        {
            if (staticKey == null)
            {
                throw new ArgumentNullException(nameof(staticKey));
            }

            // A null static key throws above. An empty static key, or a null or empty DynamicKey,
            // clears SecurityId instead of hashing.
            if (string.IsNullOrEmpty(DynamicKey) || string.IsNullOrEmpty(staticKey))
            {
                SecurityId = null;
                return;
            }

            using (SHA384 sha = SHA384.Create())
            {
                byte[] chars = Encoding.UTF8.GetBytes(DynamicKey + staticKey);
                byte[] hash = sha.ComputeHash(chars);
                string resultStr = string.Empty;

                // Hex digits come out lowercase and unpadded, so single-digit bytes get a leading
                // zero below: 0x0A gives "a", which is written as "0a". The 48-byte hash yields 96
                // characters.
                string[] resultBytes = hash.Select(t => Convert.ToString(t, 16)).ToArray();
                foreach (string resultByte in resultBytes)
                {
                    if (resultByte.Length == 1)
                    {
                        resultStr += "0";
                    }

                    resultStr += resultByte;
                }

                SecurityId = resultStr;
            }
        }
    }
}
