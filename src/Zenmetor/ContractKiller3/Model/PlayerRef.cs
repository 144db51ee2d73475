/*
 * Stores single named string values and offers static helpers that read one by id as a string, a
 * comma list or an integer.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
    public class PlayerRef : EntityRef
    {
        public string value;

        public static string GetString(IReference reference, string param)
        {
            PlayerRef playerRef = reference.Get<PlayerRef>(param);
            return playerRef.value;
        }

        /// <summary>
        /// Keeps empty items, so a,,b gives three entries with an empty one in the middle. A null
        /// value makes Split throw, which is caught, and the result is null.
        /// </summary>
        public static string[] GetList(IReference reference, string param)
        {
            var listString = GetString(reference, param);
            string[] result = null;
            try
            {
                result = listString.Split(new char[] {','});
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when the value is null or is not an integer; for example, abc gives 0.
        /// </summary>
        public static int GetInt(IReference reference, string param)
        {
            var valueString = GetString(reference, param);
            int result = 0;
            try
            {
                result = Int32.Parse(valueString);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
