/*
 * Static file and directory helpers. Every path argument is appended to BASE_PATH by plain string
 * concatenation, so a non-empty BASE_PATH needs its own trailing separator. Almost every method
 * catches all exceptions: readers then return null, actions return false, and getFileSize returns
 * 0, so callers cannot tell why something failed. The listing methods return sorted names relative
 * to the listed directory, and listAllFiles combines them into a recursive listing.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

namespace Jaldalin.Utils {

public class FileManager {

    private const int BUFFER_SIZE = 65536;


    public static string BASE_PATH = "";


    public static string readFile(string file) {
        try {
            return File.ReadAllText(BASE_PATH+file);
        } catch (Exception e) {}
        return null;
    }


    /// <summary>
    /// Downloads the body as a string with a WebClient; null on any failure, and the client is
    /// disposed either way.
    /// </summary>
    public static string readFileFromURL(string url) {
        WebClient client = new WebClient();
        string text = null;
        try {
            text = client.DownloadString(url);
        } catch (Exception e) {}
        client.Dispose();
        return text;
    }


    public static bool writeFile(string file, string data) {
        try {
            File.WriteAllText(BASE_PATH+file, data);
            return true;
        } catch (Exception e) {}
        return false;
    }


    /// <summary>
    /// File.AppendAllText creates the file if it does not exist.
    /// </summary>
    public static bool appendFile(string file, string data) {
        try {
            File.AppendAllText(BASE_PATH+file, data);
            return true;
        } catch (Exception e) {}
        return false;
    }


    public static byte[] readBinaryFile(string file) {
        try {
            return File.ReadAllBytes(BASE_PATH+file);
        } catch (Exception e) {}
        return null;
    }


    public static byte[] readBinaryFileFromURL(string url) {
        WebClient client = new WebClient();
        byte[] data = null;
        try {
            data = client.DownloadData(url);
        } catch (Exception e) {}
        client.Dispose();
        return data;
    }


    public static bool writeBinaryFile(string file, byte[] data) {
        try {
            File.WriteAllBytes(BASE_PATH+file, data);
            return true;
        } catch (Exception e) {}
        return false;
    }


    public static bool appendBinaryFile(string file, byte[] data) {
        try {
            // FileMode.Append creates a missing file and positions writes at its end.
            FileStream fs = new FileStream(BASE_PATH+file, FileMode.Append);
            fs.Write(data, 0, data.Length);
            fs.Close();
            return true;
        } catch (Exception e) {}
        return false;
    }


    public static bool deleteFile(string file) {
        try {
            File.Delete(BASE_PATH+file);
            return true;
        } catch (Exception e) {}
        return false;
    }


    /// <summary>
    /// Identical names return true without touching the disk; File.Move fails, and this returns
    /// false, when the target already exists.
    /// </summary>
    public static bool renameFile(string srcFile, string dstFile) {
        try {
            if (srcFile.CompareTo(dstFile) != 0) {
                File.Move(BASE_PATH+srcFile, BASE_PATH+dstFile);
            }
            return true;
        } catch (Exception e) {}
        return false;
    }


    /// <summary>
    /// File.Copy here does not overwrite, so an existing target yields false; equal names succeed
    /// without copying.
    /// </summary>
    public static bool copyFile(string srcFile, string dstFile) {
        try {
            if (srcFile.CompareTo(dstFile) != 0) {
                File.Copy(BASE_PATH+srcFile, BASE_PATH+dstFile);
            }
            return true;
        } catch (Exception e) {}
        return false;
    }


    public static bool fileExists(string file) {
        return File.Exists(BASE_PATH+file);
    }


    /// <summary>
    /// 0 is returned both for an empty file and for a missing or unreadable one.
    /// </summary>
    public static long getFileSize(string file) {
        try {
            return new FileInfo(BASE_PATH+file).Length;
        } catch (Exception e) {}
        return 0;
    }


    /// <summary>
    /// Cuts BASE_PATH, path and one separator off each full path and turns backslashes into
    /// slashes. Example: BASE_PATH "data/" and path "maps" turn "data/maps/a.txt" into "a.txt". An
    /// empty directory gives null, the same as an error.
    /// </summary>
    public static List<string> listFiles(string path) {
        try {
            string[] paths = Directory.GetFiles(BASE_PATH+path);
            if (paths != null && paths.Length > 0) {
                List<string> names = new List<string>();
                for (int i = 0; i < paths.Length; i++) {
                    names.Add(paths[i].Substring(BASE_PATH.Length+path.Length+1).Replace('\\', '/'));
                }
                names.Sort();
                return names;
            }
        } catch (Exception e) {}
        return null;
    }


    /// <summary>
    /// Breadth-first walk: each subdirectory found is appended to dirs while the loop runs over
    /// dirs, so its own children are visited later, and files come back as paths relative to path.
    /// Returns null when path itself has no subdirectories or no files, because both top-level
    /// lists must be non-null.
    /// </summary>
    public static List<string> listAllFiles(string path) {
        List<string> dirs = listDirectories(path);
        List<string> files = listFiles(path);
        if (dirs != null && files != null) {
            for (int i = 0; i < dirs.Count; i++) {
                string dir = dirs[i];
                List<string> ds = listDirectories(path+"/"+dir);
                List<string> fs = listFiles(path+"/"+dir);
                if (fs != null) {
                    for (int j = 0; j < fs.Count; j++) {
                        files.Add(dir+"/"+fs[j]);
                    }
                }
                if (ds != null) {
                    for (int j = 0; j < ds.Count; j++) {
                        dirs.Add(dir+"/"+ds[j]);
                    }
                }
            }
            return files;
        }
        return null;
    }


    public static List<string> listDirectories(string path) {
        try {
            string[] paths = Directory.GetDirectories(BASE_PATH+path);
            if (paths != null && paths.Length > 0) {
                List<string> names = new List<string>();
                for (int i = 0; i < paths.Length; i++) {
                    // Same trimming as listFiles, without the backslash replacement.
                    names.Add(paths[i].Substring(BASE_PATH.Length+path.Length+1));
                }
                names.Sort();
                return names;
            }
        } catch (Exception e) {}
        return null;
    }


    public static bool createDirectory(string path) {
        try {
            Directory.CreateDirectory(BASE_PATH+path);
            return true;
        } catch (Exception e) {}
        return false;
    }


    public static bool deleteDirectory(string path) {
        try {
            // The true argument deletes the directory's contents as well.
            Directory.Delete(BASE_PATH+path, true);
            return true;
        } catch (Exception e) {}
        return false;
    }


    public static bool renameDirectory(string srcPath, string dstPath) {
        try {
            Directory.Move(BASE_PATH+srcPath, BASE_PATH+dstPath);
            return true;
        } catch (Exception e) {}
        return false;
    }


    public static bool directoryExists(string path) {
        return Directory.Exists(BASE_PATH+path);
    }


    /// <summary>
    /// Returns the Personal folder with forward slashes and suffix appended as is, so suffix should
    /// start with a separator; the result does not go through BASE_PATH.
    /// </summary>
    public static string getDocumentPath(string suffix="") {
        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        if (path != null) {
            path = path.Replace('\\', '/') + suffix;
        }
        return path;
    }

} //FileManager
} //Jaldalin.Utils
