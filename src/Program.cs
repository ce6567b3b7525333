/*
 * Points four fixed host names at an address found through DNS, or removes those entries, by
 * rewriting the Windows hosts file according to one command-line argument. Both modes first read
 * the file, keep every line that mentions none of the four names, and write the kept lines back,
 * so running either mode again leaves no duplicate entries. Setting then appends one line for each
 * name. Failures are printed to the console rather than thrown, and the process then kills itself.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;

namespace configurera2
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any other number of arguments, or an argument that matches neither mode, changes
            // nothing and falls through to the final kill.
            if (args.Length == 1)
            {
                if (args[0].Equals("setra2"))
                {
                    try
                    {
                        string address = "203.0.113.170";
                        // Takes the first address DNS returns for the lobby host. If DNS returns
                        // none, the indexer throws and the catch prints the error before the hosts
                        // file is touched.
                        address = Convert.ToString(Dns.GetHostAddresses("lobby.example")[0]).Trim();

                        // Creating an empty file here lets the reader below open it instead of
                        // throwing.
                        if (!File.Exists(Environment.GetEnvironmentVariable("windir") + @"\System32\drivers\etc\hosts"))
                        {
                            File.Create(Environment.GetEnvironmentVariable("windir") + @"\System32\drivers\etc\hosts").Close();
                        }
                        StreamReader reader = new StreamReader(Environment.GetEnvironmentVariable("windir") + @"\System32\drivers\etc\hosts");
                        string line = "";
                        List<string> linii = new List<string>();
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Matching is by substring, so comment lines or other entries that
                            // contain one of the names anywhere are dropped as well.
                            if (!line.Contains("servserv.westwood.com") && !line.Contains("irc.westwood.com") && !line.Contains("gameres.westwood.com") && !line.Contains("apiregister.westwood.com"))
                            {
                                linii.Add(line);
                            }
                        }
                        // The reader must release the file before the same path is opened for
                        // writing, which empties it before the kept lines are written.
                        reader.Close();
                        StreamWriter writer = new StreamWriter(Environment.GetEnvironmentVariable("windir") + @"\System32\drivers\etc\hosts");
                        foreach (string i in linii)
                        {
                            writer.WriteLine(i);
                        }
                        writer.Close();

                        // The appended lines use the hosts format of an address, a space and a
                        // name, and come after the rewrite so they are not filtered out.
                        using (StreamWriter sw = File.AppendText(Environment.GetEnvironmentVariable("windir") + @"\System32\drivers\etc\hosts"))
                        {
                            sw.WriteLine(address + " servserv.westwood.com");
                            sw.WriteLine(address + " irc.westwood.com");
                            sw.WriteLine(address + " gameres.westwood.com");
                            sw.WriteLine(address + " apiregister.westwood.com");
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }
                }
                else if (args[0].Equals("unsetra2"))
                {
                    try
                    {
                        // Unlike setting, a missing hosts file is not created here but skipped in
                        // silence; any other failure is printed, as in setting.
                        StreamReader reader = new StreamReader(Environment.GetEnvironmentVariable("windir") + @"\System32\drivers\etc\hosts");
                        string line = "";
                        List<string> linii = new List<string>();
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (!line.Contains("servserv.westwood.com") && !line.Contains("irc.westwood.com") && !line.Contains("gameres.westwood.com") && !line.Contains("apiregister.westwood.com"))
                            {
                                linii.Add(line);
                            }
                        }
                        reader.Close();
                        StreamWriter writer = new StreamWriter(Environment.GetEnvironmentVariable("windir") + @"\System32\drivers\etc\hosts");
                        foreach (string i in linii)
                        {
                            writer.WriteLine(i);
                        }
                        writer.Close();
                    }
                    catch (IOException e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
                    {
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }
                }
            }
            // Runs after every path through the code, including an unrecognised argument and a
            // printed error.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
