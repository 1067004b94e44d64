// Stand-in for the NativeShare plug-in (global namespace): on a device it opens the share sheet or saves to the
// gallery; here the image is written as PNG under Application.persistentDataPath and the action is logged.
using System;
using System.IO;
using UnityEngine;

public class NativeShare
{
    public static void ShareImage(Texture2D image) => Debug.Log($"NativeShare: shared image {Write(image, "Share")}");

    public static void SaveImage(Texture2D image) => Debug.Log($"NativeShare: saved image to gallery {Write(image, "Gallery")}");

    private static string Write(Texture2D image, string folder)
    {
        string directory = Path.Combine(Application.persistentDataPath, "NativeShare", folder);
        Directory.CreateDirectory(directory);
        string path = Path.Combine(directory, $"Image_{DateTime.Now:yyyyMMdd_HHmmss_fff}.png");
        File.WriteAllBytes(path, image.EncodeToPNG());
        return path;
    }
}
