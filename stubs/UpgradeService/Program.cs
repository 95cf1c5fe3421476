// Stand-in for the KI upgrade web service, which these machines lack. An HttpListener on
// 127.0.0.1 serves one folder as one version: a request "?version=X" with X other than that
// version gets a BinaryFormatter-serialized ZipPackage (Config and a zip of the folder); the same
// version gets an empty body.
// Usage: mono UpgradeService.exe <port> <folder> <version>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using MELBEREN.AddIn.Package;

namespace UpgradeService
{
    static class Program
    {
        static void Main(string[] args)
        {
            string prefix = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            string folder = args[1];
            string version = args[2];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Upgrade service stand-in on " + prefix + " serving " + folder + " as version " + version);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string asked = context.Request.QueryString["version"];
                byte[] body = asked == version ? new byte[0] : Package(folder, version);
                Console.WriteLine("version=" + asked + " -> " + body.Length + " bytes");
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static byte[] Package(string folder, string version)
        {
            ZipPackage package = new ZipPackage();
            package.Config = new UpgradeConfig();
            package.Config.Version = version;
            package.Config.UpgradeDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            package.Config.FileList = new List<string>();
            using (MemoryStream zip = new MemoryStream())
            {
                ZipOutputStream zs = new ZipOutputStream(zip);
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    string name = file.Substring(folder.TrimEnd('/').Length + 1).Replace('\\', '/');
                    byte[] data = File.ReadAllBytes(file);
                    // Stored with size and CRC known up front, so the local header carries the size.
                    Crc32 crc = new Crc32();
                    crc.Update(data);
                    ZipEntry entry = new ZipEntry(name);
                    entry.CompressionMethod = CompressionMethod.Stored;
                    entry.Size = data.Length;
                    entry.CompressedSize = data.Length;
                    entry.Crc = crc.Value;
                    zs.PutNextEntry(entry);
                    zs.Write(data, 0, data.Length);
                    zs.CloseEntry();
                    package.Config.FileList.Add(name);
                }
                zs.Finish();
                package.ZipBuffer = zip.ToArray();
            }
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, package);
                return ms.ToArray();
            }
        }
    }
}
