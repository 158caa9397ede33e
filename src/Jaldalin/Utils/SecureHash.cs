/*
 * Turns strings into SHA-1 digests written as 40 lowercase hex characters, optionally after
 * merging the input with a salt, and checks whether a string has that shape.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Jaldalin.Utils {

public class SecureHash {

    public static string createHash(string data) {
        return createHash(data, Encoding.UTF8);
    }


    /// <summary>
    /// Null or empty input gives null instead of a digest.
    /// </summary>
    public static string createHash(string data, Encoding enc) {
        if (data != null && data.Length > 0) {
            return BitConverter.ToString(new SHA1CryptoServiceProvider().ComputeHash(enc.GetBytes(data))).Replace("-", "").ToLower();
        }
        return null;
    }


    public static string createHash(string hash, string salt) {
        return createHash(hash, salt, Encoding.UTF8);
    }


    /// <summary>
    /// Interleaves the two strings one character at a time and appends the rest of the longer one,
    /// then hashes the result. Example: "abc" with salt "12" hashes "a1b2c". A null encoding falls
    /// back to UTF-8.
    /// </summary>
    public static string createHash(string hash, string salt, Encoding enc) {
        if (hash != null && salt != null) {
            string tmp = "";
            for (int i = 0; i < hash.Length && i < salt.Length; i++) {
                tmp = tmp + hash[i];
                tmp = tmp + salt[i];
            }
            if (hash.Length > salt.Length) tmp = tmp + hash.Substring(salt.Length);
            else if (salt.Length > hash.Length) tmp = tmp + salt.Substring(hash.Length);
            return createHash(tmp, enc ?? Encoding.UTF8);
        }
        return null;
    }


    /// <summary>
    /// Accepts exactly 40 hex digits in either case, the length of a hex SHA-1 digest; nothing
    /// beyond that shape is checked.
    /// </summary>
    public static bool isSecureHash(string hash) {
        if (hash != null && hash.Length == 40) {
            for (int i = 0; i < 40; i++) {
                char c = hash[i];
                if (c < '0' || c > '9') {
                    if (c < 'a' || c > 'f') {
                        if (c < 'A' || c > 'F') {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        return false;
    }

} //SecureHash
} //Jaldalin.Utils
