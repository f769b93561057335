/*
 * Supplies two text reports for the package: a fixed license notice, and an update check that
 * compares the running assembly's revision number with one read from a remote version file,
 * opening the release page in the default browser whenever the two differ.
 */
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace Orchid
{
    public class About
    {
        private About() { }

        /// <summary>
        /// Returns the same constant notice on every call; nothing is read from the assembly or the
        /// network.
        /// </summary>
        public static string Info()
        {
            var info =
                "License \n" +
                "Copyright(c) 2014 \n" +
                "Sam Example \n\n" +
                "This package is licensed under the \n" +
                "Creative Commons Attribution-NoDerivatives 4.0 \n" +
                "International License(CC BY-ND 4.0). \n\n" +
                "In short terms does the CC BY-ND license \n" +
                "state: This license allows for redistribution, \n" +
                "commercial and non-commercial, as long as \n" +
                "it is passed along unchanged and in whole, \n" +
                "with credit to the author.";
            return info;
        }

        /// <summary>
        /// Only the Revision part of the assembly version is compared, so major, minor and build
        /// numbers play no part; a local revision 5 against a remote 7 takes the last branch and
        /// reports revision 7.
        /// </summary>
        public static string Update()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var thisVer = assembly.GetName().Version.Revision;
            string newVer;

            var client = new WebClient();
            var stream = client.OpenRead(_webVer);
            var reader = new StreamReader(stream);
            {
                newVer = reader.ReadToEnd();
                // The whole response body must be a bare integer; anything else makes int.Parse
                // throw, and nothing in this method catches it.
                var parsedNewVer = int.Parse(newVer);
                stream.Close();

                string info;
                if (thisVer == parsedNewVer)
                    info = string.Format("You have the newest version! (revision {0})", thisVer);
                else if (thisVer > parsedNewVer)
                {
                    // A local revision higher than the published one is treated as a pre-release
                    // build.
                    Process.Start("https://orchid-package.example/releases");
                    info = string.Format(
                        "You are running a BETA version! (revision {0}) \n" +
                        "please verify manually at Github! \n" +
                        "https://orchid-package.example/releases", thisVer);
                }
                else
                {
                    Process.Start("https://orchid-package.example/releases");
                    info = string.Format("New version (revision {0}) is avalible at Github! \n" +
                                         "https://orchid-package.example/releases", parsedNewVer);
                }
                return info;
            }
        }
        static readonly string _webVer = "https://orchid-package.example/version.dat";
    }
}
