/*
 * Plain serializable holder of update metadata; nothing here validates or parses any value.
 */
using System;
using System.Collections.Generic;

namespace MELBEREN.AddIn.Package
{
    [Serializable]
    public class UpgradeConfig
    {
        public List<string> FileList { get; set; }
        public string Version { get; set; }
        public string UpgradeDate { get; set; }
        public string UpgradeWebUrl { get; set; }
        /// <summary>
        /// Held as text with no unit or range check, so whoever reads it must parse it.
        /// </summary>
        public string UpgradeInterval { get; set; }
        public bool UpgradeSucess { get; set; }
    }
}
