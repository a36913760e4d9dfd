using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Game.Tests
{
    /// <summary>
    /// Plays the game through its start, the example, in a child process with its own save folder: types the
    /// commands, then quit, and returns what it printed.
    /// </summary>
    internal class Player
    {
        public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public string Play(params string[] rCommands)
        {
            var rInfo = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            rInfo.Environment["PERSISTENT_DATA_PATH"] = SaveDir;
            using (var rProcess = Process.Start(rInfo))
            {
                rProcess.StandardInput.Write(string.Join("\n", rCommands) + "\nquit\n");
                rProcess.StandardInput.Close();
                string rOutput = rProcess.StandardOutput.ReadToEnd();
                rProcess.WaitForExit();
                return rOutput;
            }
        }

        /// <summary>
        /// Writes a saved table before the game starts.
        /// </summary>
        public void Save(string rTable, string rJson)
        {
            Directory.CreateDirectory(SaveDir);
            File.WriteAllText(Path.Combine(SaveDir, rTable + ".json"), rJson);
        }

        public JsonElement Saved(string rTable)
        {
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(SaveDir, rTable + ".json"))).RootElement;
        }

        /// <summary>
        /// The value of the last "Name = value" line that a show printed, without its quotes.
        /// </summary>
        public static string Last(string rOutput, string rName)
        {
            var rMatches = Regex.Matches(rOutput, "^ +" + Regex.Escape(rName) + " = \"?(.*?)\"?$", RegexOptions.Multiline);
            return rMatches.Count == 0 ? null : rMatches[rMatches.Count - 1].Groups[1].Value;
        }

        /// <summary>
        /// Each show's actor position, in order.
        /// </summary>
        public static float[][] Actor(string rOutput)
        {
            return Regex.Matches(rOutput, @"^actor: \(([^)]*)\)", RegexOptions.Multiline)
                .Select(rMatch => rMatch.Groups[1].Value.Split(", ").Select(rValue => float.Parse(rValue, CultureInfo.InvariantCulture)).ToArray()).ToArray();
        }

        public static int Count(string rOutput, string rText)
        {
            return Regex.Matches(rOutput, Regex.Escape(rText)).Count;
        }
    }
}
