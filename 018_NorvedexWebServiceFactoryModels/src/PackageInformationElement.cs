/*
 * Package section: an installer switch, a source, and a package list that stays null when the JSON
 * omits it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Norvedex.WebServiceFactory.Models
{
    public class PackageInformationElement
    {
        public bool IsInstallerEnabled { get; set; }
        public string PackageSource { get; set; }
        public List<PackageElement> Packages { get; set; }
    }
}
