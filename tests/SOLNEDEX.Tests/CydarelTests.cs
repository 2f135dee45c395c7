/*
 * Runs CYDAREL against a real pseudo-terminal and a local HTTP service, then compares the bytes
 * written to the line with frames taken from the settings. The constructor starts socat, waits for
 * its files, snapshots every app setting and points the port name and API URL at this test's line
 * and TestServer. Each test may then change settings through Set, opens the line, sorts parcels
 * and checks the captured bytes with AssertReceived. Dispose stops socat and the service, puts
 * every snapshotted setting back and deletes both files.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace SOLNEDEX.Tests
{
    /// <summary>
    /// Each test gets its own line, a socat pty pair whose other end goes into a file, and its own
    /// presort service; the settings it changes are put back afterwards.
    /// </summary>
    public class CydarelTests : IDisposable
    {
        /// <summary>
        /// The bytes expected after cart 1's and cart 3's move frames, written exactly as they
        /// appear in the received file.
        /// </summary>
        private const string RunCart1 = "8A 01 00 00 00 00 00 01";
        private const string RunCart3 = "8A 06 00 00 00 00 00 06";

        /// <summary>
        /// Reaches ConfigHelper's private static MyConfiguration through reflection, so that tests
        /// can change the AppSettings held in that object.
        /// </summary>
        private static readonly KeyValueConfigurationCollection Settings = ((Configuration)typeof(ConfigHelper)
            .GetField("MyConfiguration", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).AppSettings.Settings;

        /// <summary>
        /// Holds the values from before the test. Dispose restores them, and expectations are built
        /// from these values, so a test that overrides a frame setting still compares against the
        /// shipped frame.
        /// </summary>
        private readonly Dictionary<string, string> shipped = new Dictionary<string, string>();
        /// <summary>
        /// A GUID-named path, so a line left behind by one test cannot clash with another test's
        /// line.
        /// </summary>
        private readonly string line = Path.Combine(Path.GetTempPath(), "tty" + Guid.NewGuid().ToString("N"));
        private readonly string received;
        private readonly Process socat;
        private readonly TestServer service = new TestServer();

        public CydarelTests()
        {
            received = line + ".out";
            // The -u option copies in one direction only: whatever CYDAREL writes to the pty
            // linked at line ends up in the received file, and rawer passes those bytes through
            // unchanged.
            socat = Process.Start("socat", "-u PTY,link=" + line + ",rawer CREATE:" + received);
            // socat creates both files asynchronously. Opening the line or sizing the file before
            // they exist would fail.
            while (!File.Exists(line) || !File.Exists(received))
            {
                Thread.Sleep(20);
            }
            foreach (string key in Settings.AllKeys)
            {
                shipped[key] = Settings[key].Value;
            }
            Set("CarPortName", line);
            Set("ApiUrl", service.Url);
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            service.Dispose();
            foreach (KeyValuePair<string, string> setting in shipped)
            {
                Set(setting.Key, setting.Value);
            }
            File.Delete(line);
            File.Delete(received);
        }

        private static void Set(string key, string value)
        {
            Settings[key].Value = value;
        }

        private static CYDAREL OpenLine()
        {
            CYDAREL cydarel = new CYDAREL();
            Assert.Equal(ResultCodeConst.Success, cydarel.CYDAREL_ComOpen());
            return cydarel;
        }

        /// <summary>Waits until the line got as many bytes as expected, and a little more, then compares them.</summary>
        private void AssertReceived(string expected)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Each byte takes three characters in "XX " form and the last one has no trailing
            // space. So "8A 01" (5 chars) waits for (5+1)/3 = 2 bytes, and "" waits for none. The
            // 3-second cap lets a missing write fail at the assert instead of hanging the test.
            while (new FileInfo(received).Length < (expected.Length + 1) / 3 && watch.ElapsedMilliseconds < 3000)
            {
                Thread.Sleep(20);
            }
            // The extra pause lets any unexpected trailing bytes arrive, so they also fail the
            // comparison.
            Thread.Sleep(200);
            // BitConverter writes "8A-01"; replacing the dashes matches the space-separated form
            // of the settings.
            Assert.Equal(expected, BitConverter.ToString(File.ReadAllBytes(received)).Replace("-", " "));
        }

        [Fact]
        public void ComOpenOpensTheLineOrSaysWhyNot()
        {
            OpenLine();
            Set("CarPortName", "");
            // An empty port name is rejected as an empty parameter, and a path with no device
            // behind it gives SystemError.
            Assert.Equal(ResultCodeConst.ParamsIsNullOrEmpty, new CYDAREL().CYDAREL_ComOpen());
            Set("CarPortName", line + ".missing");
            Assert.Equal(ResultCodeConst.SystemError, new CYDAREL().CYDAREL_ComOpen());
        }

        [Fact]
        public void MoveCarSendsTheFramesOfTheServicesExit()
        {
            // Exit "3" should give cart 1's right move and run, then cart 3's right move and run.
            service.Reply = "3";
            Assert.Equal(ResultCodeConst.Success, OpenLine().CYDAREL_MoveCar("E100", "S3", "C7"));
            AssertReceived(string.Join(" ", shipped["Car1MoveR"], RunCart1, shipped["Car3MoveR"], RunCart3));
            TestServer.Request request = service.Requests[0];
            Assert.StartsWith("/OCR_GetPreSortPortBySectionCode?", request.RawUrl);
            Assert.Equal("E100", request.Query["expNo"]);
            Assert.Equal("S3", request.Query["sectionCode"]);
            Assert.Equal("C7", request.Query["expCompanyCode"]);
            // deviceCode is not a MoveCar argument, so it comes from the shipped settings.
            Assert.Equal("D01", request.Query["deviceCode"]);
            // A CYDAREL whose line was never opened gives SystemError.
            Assert.Equal(ResultCodeConst.SystemError, new CYDAREL().CYDAREL_MoveCar("E101", "S3", "C7"));
        }

        [Fact]
        public void MoveCarFallsBackToErrorPort()
        {
            CYDAREL cydarel = OpenLine();
            // A non-numeric reply and then an unreachable service must both send the same
            // error-exit frames, each time.
            service.Reply = "three";
            cydarel.CYDAREL_MoveCar("E100", "S3", "C7");
            service.Dispose();
            cydarel.CYDAREL_MoveCar("E101", "S3", "C7");
            string errorExit = string.Join(" ", shipped["Car1MoveR"], RunCart1, shipped["Car3MoveL"], RunCart3);
            AssertReceived(errorExit + " " + errorExit);
        }

        [Fact]
        public void MoveCarOnTwoExitsMovesCart1AndNothingOutsideTheLayout()
        {
            // With two exits, exit 1 sends only cart 1's left move. Exit 3 lies outside this
            // layout and sends nothing at all.
            Set("CarPortNum", "2");
            CYDAREL cydarel = OpenLine();
            service.Reply = "1";
            cydarel.CYDAREL_MoveCar("E100", "S1", "C7");
            service.Reply = "3";
            cydarel.CYDAREL_MoveCar("E101", "S3", "C7");
            AssertReceived(shipped["Car1MoveL"] + " " + RunCart1);
        }

        [Fact]
        public void MoveCarWithAnEmptyArgumentAsksAndSendsNothing()
        {
            CYDAREL cydarel = OpenLine();
            // Empty, whitespace-only and null arguments are all rejected before any HTTP request
            // or line write happens.
            Assert.Equal(ResultCodeConst.ParamsIsNullOrEmpty, cydarel.CYDAREL_MoveCar("", "S3", "C7"));
            Assert.Equal(ResultCodeConst.ParamsIsNullOrEmpty, cydarel.CYDAREL_MoveCar("E100", " ", "C7"));
            Assert.Equal(ResultCodeConst.ParamsIsNullOrEmpty, cydarel.CYDAREL_MoveCar("E100", "S3", null));
            Assert.Empty(service.Requests);
            AssertReceived("");
        }

        /// <summary>
        /// Line breaks and spaces are ignored, a lone digit is padded to "0A", a dangling digit
        /// after full pairs is dropped, and a non-hex pair makes the whole frame send nothing. In
        /// every case the run frame still follows.
        /// </summary>
        [Theory]
        [InlineData("8A 01\r\n01 00", "8A 01 01 00 ")]
        [InlineData("A", "0A ")]
        [InlineData("8A0", "8A ")]
        [InlineData("8G 01", "")]
        public void SendTurnsTheSettingIntoBytes(string frame, string sent)
        {
            Set("CarPortNum", "2");
            Set("Car1MoveR", frame);
            service.Reply = "2";
            OpenLine().CYDAREL_MoveCar("E100", "S2", "C7");
            // A non-empty expected value ends in a space, so plain concatenation with RunCart1
            // gives the right text.
            AssertReceived(sent + RunCart1);
        }
    }
}
