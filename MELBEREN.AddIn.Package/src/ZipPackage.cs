/*
 * Joins update metadata and archive bytes in one serializable object; both properties start out
 * null.
 */
using System;

namespace MELBEREN.AddIn.Package
{
    [Serializable]
    public class ZipPackage
    {
        public UpgradeConfig Config { get; set; }
        public Byte[] ZipBuffer { get; set; }
    }
}
