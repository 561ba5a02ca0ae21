/*
 * Checks on Steam builds that the game's managed assemblies match a stored hash and quits if they
 * do not. DoAllMD joins the MD5 hash strings of four assembly files, and Check compares that text
 * to ID.txt in the same folder. A missing assembly adds an empty string to the joined text.
 */
using UnityEngine;
using System;
using System.IO;


public class PreHash : MonoBehaviour
{
    public static void Check()
    {
        if(!GameUtils.IsSteam()) {
            return;
        }

        String path = Application.productName + "_Data/Managed/";
        // macOS builds keep managed assemblies inside the application bundle.
        if(Application.platform == RuntimePlatform.OSXPlayer) {
        	path = Application.productName + ".app/Contents/Resources/Data/Managed/";
        }

        String hash1 = DoAllMD(path);
        String hash2 = System.IO.File.ReadAllText (path + "ID.txt");

        if (hash1 != hash2)
        {
            Debug.Log(" INV FILE ");
            Application.Quit();
        }
    }

    public static String DoAllMD(String path)
    {
        String found = DoMd(path, "Assembly-CSharp.dll") + DoMd(path, "Assembly-CSharp-firstpass.dll") + DoMd(path, "Assembly-UnityScript.dll") + DoMd(path, "Assembly-UnityScript-firstpass.dll");
        return found;
    }

    private static String DoMd(String path, String f)
    {
        // A missing file contributes an empty string rather than failing.
        if (!System.IO.File.Exists(path + f))
            return "";

        FileStream fs = System.IO.File.OpenRead(path + f);
        byte[] fileContents = new byte[fs.Length];
        fs.Read(fileContents, 0, (int)fs.Length);

        String hash = MD5Core.GetHashString(fileContents);

        return hash;
    }

}
