/*
 * Loads assemblies embedded as resources of the running assembly and keeps them in a static map
 * keyed by full name, which Get reads. Load first tries the raw bytes in memory. If that fails, it
 * falls back to a copy in the temp folder, which is reused when its SHA1 hash matches.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Cryptography;

public class EmbeddedAssembly
{
    static Dictionary<string, Assembly> dic = null;

    /// <summary>
    /// Reads the whole resource, and a missing resource throws. If Assembly.Load or the map
    /// insertion fails, the bytes are loaded from the temp-folder file named fileName instead.
    /// Loading the same full name twice makes Add throw, both in the first attempt and in the
    /// fallback.
    /// </summary>
    public static void Load(string embeddedResource, string fileName)
    {
        if (dic == null)
            dic = new Dictionary<string, Assembly>();

        byte[] ba = null;
        Assembly asm = null;
        Assembly curAsm = Assembly.GetExecutingAssembly();
        using (Stream stm = curAsm.GetManifestResourceStream(embeddedResource))
        {
            if (stm == null)
                throw new Exception(embeddedResource + " is not found in Embedded Resources.");

            ba = new byte[(int)stm.Length];
            stm.Read(ba, 0, (int)stm.Length);
            try
            {
                asm = Assembly.Load(ba);
                dic.Add(asm.FullName, asm);
                return;
            }
            catch
            {
            }
        }

        bool fileOk = false;
        string tempFile = "";
        using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
        {
            // The hashes are compared as hex strings. A temp file that is missing or differs is
            // rewritten before loading.
            string fileHash = BitConverter.ToString(sha1.ComputeHash(ba)).Replace("-", string.Empty);
            tempFile = Path.GetTempPath() + fileName;
            if (File.Exists(tempFile))
            {
                byte[] bb = File.ReadAllBytes(tempFile);
                string fileHash2 = BitConverter.ToString(sha1.ComputeHash(bb)).Replace("-", string.Empty);
                if (fileHash == fileHash2)
                {
                    fileOk = true;
                }
                else
                {
                    fileOk = false;
                }
            }
            else
            {
                fileOk = false;
            }
        }
        if (!fileOk)
        {
            System.IO.File.WriteAllBytes(tempFile, ba);
        }
        asm = Assembly.LoadFile(tempFile);

        dic.Add(asm.FullName, asm);
    }
    /// <summary>
    /// Returns null when nothing has been loaded or when the full name is not in the map; the name
    /// must match exactly.
    /// </summary>
    public static Assembly Get(string assemblyFullName)
    {
        if(dic==null || dic.Count==0)
            return null;
        if(dic.ContainsKey(assemblyFullName))
            return dic[assemblyFullName];
        else
            return null;
    }
}
