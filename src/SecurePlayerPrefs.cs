using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>

/// Encrypted PlayerPrefs for C# + Unity.

/// NOTE: supports ONE salt defined in the source for all games. While this is a weaker form of security than each game/company using its own unique salt and/or the ability to define a key; not recommended to use a key or custom game salts in our case because you would expect to eventually need to share these saves between games for a single company.

/// </summary>

public class SecurePlayerPrefs
{
    private static string _saltForKey;

    private static byte[] _keys; // array containing key */

    private static byte[] _iv;   // array containing iv */

    private static int keySize = 256;

    private static int blockSize = 128;

    private static int _hashLen = 32;   //length of the MD5 hash encoded into HEX



    static SecurePlayerPrefs()
    {
        // The fixed salt makes every derived key depend only on the device id.
        byte[] salt = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        /* Generate the key from a randomly chosen string and a random salt. */

        string hashPassword = MakeHash(string.Format("k{0}k", GameController.GetUniqueID()));
        string password = MakeHash(string.Format("v{0}v", GameController.GetUniqueID()));

        /* Generate a Key based on a Password, Salt and HMAC-SHA1. */
        // We use 256 bits key, which is important because otherwise the system fails. (Machines can see the difference...)
        Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(hashPassword, salt, 1000);

        // This ValidSalt will be used to salt our keys, I suggest a different salt for each game.
        _saltForKey = Convert.ToBase64String(rfc2898.GetBytes(blockSize / 8));

        // The key and IV are taken from one derivation stream in order: 32 bytes of key, then the
        // next 16 as IV.
        Rfc2898DeriveBytes rfc2898k = new Rfc2898DeriveBytes(password, salt, 1000);

        // 256 / 8 gives 32 bytes for AES-256.
        _keys = rfc2898k.GetBytes(keySize / 8);

        _iv = rfc2898k.GetBytes(blockSize / 8);
    }

    /// <summary>

    /// Returns an MD5 hash as a HEX string.

    /// </summary>

    /// <param name="original">A string containing the source for the MD5.</param>

    /// <returns>The 32 character MD5 hexidecimal string.</returns>

    public static string MakeHash(string original)
    {
        using (var md5 = new MD5CryptoServiceProvider())
        {
            byte[] originalBytes = Encoding.UTF8.GetBytes(original);

            byte[] encodedBytes = md5.ComputeHash(originalBytes);

            StringBuilder sb = new StringBuilder(_hashLen);

            for (int i = 0; i < encodedBytes.Length; i++)
                sb.Append(encodedBytes[i].ToString("x2"));

            // MD5 gives 16 bytes, so the hex string is always 32 characters, matching _hashLen.
            return sb.ToString();
        }
    }

    public static bool HasKey(string original)
    {
        // Key names are stored as MD5 of name plus salt, so raw PlayerPrefs keys cannot be matched
        // to names.
        return PlayerPrefs.HasKey(MakeHash(original + _saltForKey));
    }

    /// <summary>

    /// Uses RijndaelManaged encryption on a sequence of bytes and returns the encrypted byte[].

    /// Secure enough that it's unlikely someone would be able to figure out what the key was.

    /// </summary>

    public static byte[] Encrypt(byte[] bytesToBeEncrypted)

    {
        using (var rm = new RijndaelManaged())
        {
            rm.KeySize = keySize;

            rm.BlockSize = blockSize;

            // Expensive lines ...

            rm.Key = _keys;

            // A fixed IV means equal values always encrypt to equal output.
            rm.IV = _iv;

            //iOS was failing without these two lines

            rm.Mode = CipherMode.CBC;

            rm.Padding = PaddingMode.PKCS7;

            using (var encryptor = rm.CreateEncryptor())
                return encryptor.TransformFinalBlock(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
        }
    }

    /// <summary>

    /// Uses RijndaelManaged encryption on a sequence of bytes and returns the decrypted byte[].

    /// Secure enough that it's unlikely someone would be able to figure out what the key was

    /// </summary>

    public static byte[] Decrypt(byte[] bytesToBeDecrypted)

    {
        using (var rm = new RijndaelManaged())
        {
            rm.KeySize = keySize;

            rm.BlockSize = blockSize;

            rm.Key = _keys;

            rm.IV = _iv;

            rm.Mode = CipherMode.CBC;

            rm.Padding = PaddingMode.PKCS7;



            using (var decryptor = rm.CreateDecryptor())

                return decryptor.TransformFinalBlock(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
        }
    }

    /// <summary>

    /// Used for strings; also added UTF8 for unicode safety... not that we would need that in a playerpref, but...

    /// </summary>

    public static string Encrypt(string input)
    {
        byte[] encodedBytes = Encrypt(Encoding.UTF8.GetBytes(input));

        return Convert.ToBase64String(encodedBytes);
    }

    /// <summary>

    /// Used for strings; also added UTF8 for unicode safety... not that we would need that in a playerpref, but...

    /// </summary>

    public static string Decrypt(string input)
    {
        // Throws on text that is not Base64, or on data with bad padding after decryption.
        byte[] decodedBytes = Decrypt(Convert.FromBase64String(input));

        return Encoding.UTF8.GetString(decodedBytes);
    }

    /// <summary>

    /// Stores the value, followed by its hash and encrypted, under a hashed key.

    /// </summary>

    private static void SetSecurityValue(string key, string value)
    {
        string encodedKey = MakeHash(key + _saltForKey);

        // The MD5 of the plain value is appended before encryption so GetSecurityValue can spot
        // changed data.
        string preppedValue = Encrypt(value + MakeHash(value));

        PlayerPrefs.SetString(encodedKey, preppedValue);
    }

    /// <summary>

    /// Validates the stored hash and extracts the string that was originally stored.

    /// </summary>

    private static string GetSecurityValue(string key)
    {
        string encodedKey = MakeHash(key + _saltForKey);

        string preppedValue = PlayerPrefs.GetString(encodedKey);

        // Missing keys and empty stored strings both come back as empty, so callers fall back to
        // their defaults.
        if (string.IsNullOrEmpty(preppedValue)) return string.Empty;

        string value = Decrypt(preppedValue);

        // Anything too short to hold the 32-character hash is treated as missing.
        if (_hashLen > value.Length) return string.Empty;

        string checkString = value.Substring(0, value.Length - _hashLen);

        string hashValue = value.Substring(value.Length - _hashLen);

        // A hash mismatch also yields empty, so changed data reads as the default.
        if (MakeHash(checkString) != hashValue) return string.Empty;

        return checkString;
    }

    //--------------------

    // PUBLIC INTERFACE:

    //--------------------

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(MakeHash(key + _saltForKey));
    }

    public static void DeleteAll()
    {
        // Clears every PlayerPrefs entry, not only the encrypted ones.
        PlayerPrefs.DeleteAll();
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    //Save

    public static void SetInt(string key, int value)
    {
        SetSecurityValue(key, value.ToString());
    }

    public static void SetLong(string key, long value)
    {
        SetSecurityValue(key, value.ToString());
    }
    
    public static void SetFloat(string key, float value)
    {
        // Formatted in the current culture; GetFloat parses in the current culture too, so both
        // must agree.
        SetSecurityValue(key, value.ToString());
    }

    public static void SetString(string key, string value)
    {
        SetSecurityValue(key, value);
    }

    public static void SetStringArray(string key, string[] value)
    {
        StringBuilder stringBuilder = new StringBuilder();

        for (int i = 0; i < value.Length; i++)
        {
            stringBuilder.Append(value[i]);
            if (i + 1 < value.Length)
            {
                // Elements are joined with "``", so an element containing "``" splits into extra
                // entries on reading.
                stringBuilder.Append("``");
            }
        }

        SetSecurityValue(key, stringBuilder.ToString());
    }
    //Retrieve

    public static int GetInt(string key, int defaultValue)
    {
        string intValue = GetSecurityValue(key);

        if (string.IsNullOrEmpty(intValue)) return defaultValue;

        //fail-safe checks

        int returnValue = defaultValue;

        if (!int.TryParse(intValue, out returnValue))
            return defaultValue;

        return returnValue;
    }

    public static long GetLong(string key, long defaultValue)
    {
        string longValue = GetSecurityValue(key);

        if (string.IsNullOrEmpty(longValue)) return defaultValue;

        //fail-safe checks

        long returnValue = defaultValue;

        if (!long.TryParse(longValue, out returnValue))

            return defaultValue;

        return returnValue;
    }

    public static float GetFloat(string key, float defaultValue)
    {
        string floatValue = GetSecurityValue(key);

        if (string.IsNullOrEmpty(floatValue)) return defaultValue;

        //fail-safe checks

        float returnValue = defaultValue;

        if (!float.TryParse(floatValue, out returnValue))
            return defaultValue;

        return returnValue;
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string value = GetSecurityValue(key);



        if (string.IsNullOrEmpty(value)) return defaultValue;

        return value;
    }

    public static string[] GetStringArray(string key, string[] defaultValue = null)
    {
        string value = GetSecurityValue(key);

        // An array saved with no elements, or with one empty string, reads back as the default.
        if (string.IsNullOrEmpty(value)) return defaultValue;

        string[] stringArray = value.Split(new string[] { "``"}, StringSplitOptions.None);

        return stringArray;
    }
}
