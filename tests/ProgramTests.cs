/*
 * These tests run the built configurera2.dll as a child process through dotnet. They point its
 * windir environment variable at a fresh temp directory, so each test instance gets its own hosts
 * file under System32\drivers\etc. Each test seeds or leaves out that file, runs the program with
 * some arguments, then checks standard output and the file's lines. The expected result keeps the
 * Others lines and appends the four Mappings in order.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace configurera2.Tests
{
    // Each case starts the built program as its own process, since every run kills itself.
    // setra2 needs lobby.example to resolve to 127.0.0.1: run the tests under stubs/lobby.
    public class ProgramTests
    {
        static readonly string[] Mappings =
        {
            "127.0.0.1 servserv.westwood.com",
            "127.0.0.1 irc.westwood.com",
            "127.0.0.1 gameres.westwood.com",
            "127.0.0.1 apiregister.westwood.com",
        };

        static readonly string[] Others = { "127.0.0.1 localhost", "::1 ip6-localhost" };

        /// <summary>
        /// Each test-class instance creates its own temp directory, so no two tests share a hosts
        /// file.
        /// </summary>
        string windir = Path.Combine(Directory.CreateTempSubdirectory().FullName, "win");

        string Hosts => windir + @"\System32\drivers\etc\hosts";

        string Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "configurera2.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            // Overriding windir only in the child's environment redirects where the program looks
            // for the hosts file.
            start.Environment["windir"] = windir;
            using Process process = Process.Start(start);
            // Reading all output before WaitForExit keeps the child from blocking on a full output
            // pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        void WriteHostsWithOldMappings()
        {
            // The stale irc address and the commented gameres line sit between the two Others
            // lines, so tests see both replaced or dropped while the neighbours stay in place.
            File.WriteAllLines(Hosts, new[] { Others[0], "203.0.113.5 irc.westwood.com", "# gameres.westwood.com", Others[1] });
        }

        [Fact]
        public void SetReplacesOldMappingsAndKeepsOtherLines()
        {
            WriteHostsWithOldMappings();
            // The second run must give the same file, so repeated runs add no duplicate mappings.
            for (int run = 0; run < 2; run++)
            {
                Assert.Equal("", Run("setra2"));
                Assert.Equal([.. Others, .. Mappings], File.ReadAllLines(Hosts));
            }
        }

        [Fact]
        public void SetCreatesMissingHostsFile()
        {
            Assert.Equal("", Run("setra2"));
            Assert.Equal(Mappings, File.ReadAllLines(Hosts));
        }

        [Fact]
        public void SetPrintsExceptionWhenHostsFileCannotBeCreated()
        {
            // Under a directory named missing that does not exist, the file cannot be created, and
            // the exception name shows up in standard output.
            windir = Path.Combine(Path.GetDirectoryName(windir), "missing", "win");
            Assert.Contains("DirectoryNotFoundException", Run("setra2"));
            Assert.False(File.Exists(Hosts));
        }

        [Fact]
        public void UnsetDropsMappingsAndSkipsMissingFile()
        {
            Assert.Equal("", Run("unsetra2"));
            Assert.False(File.Exists(Hosts));

            WriteHostsWithOldMappings();
            Assert.Equal("", Run("unsetra2"));
            Assert.Equal(Others, File.ReadAllLines(Hosts));
        }

        /// <summary>
        /// An empty argument list, an unknown argument, or both commands at once must print nothing
        /// and leave the file byte for byte unchanged.
        /// </summary>
        [Theory]
        [InlineData]
        [InlineData("other")]
        [InlineData("setra2", "unsetra2")]
        public void OtherArgumentsChangeNothing(params string[] args)
        {
            WriteHostsWithOldMappings();
            string before = File.ReadAllText(Hosts);
            Assert.Equal("", Run(args));
            Assert.Equal(before, File.ReadAllText(Hosts));
        }
    }
}
