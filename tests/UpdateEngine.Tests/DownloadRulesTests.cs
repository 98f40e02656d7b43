/*
 * Calls the download helpers in-process: ClsProgressMeter's chunk sizing, remaining-time text and
 * speed colour, and ClsDistribution's in-use check and zip extraction. The lock test starts copies
 * of /bin/sleep, and the zip test writes its archive with SharpZipLib. Each of these two works in
 * a fresh temp folder that is deleted in finally.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace UpdateEngine.Tests
{
    public class DownloadRulesTests
    {
        [Fact]
        public void ChunkSizeFollowsTheMeasuredSpeedWithSixteenKilobytesAtLeast()
        {
            ClsProgressMeter meter = new ClsProgressMeter();
            // 40000 bytes over about 1000 ms gives 40 bytes per ms, and the expected next chunk of
            // 32000 equals 40 bytes/ms times 800 ms.
            meter.ChunkSize = 40000;
            meter.StartTime = DateTime.Now.AddMilliseconds(-1000);
            meter.AutoSetChunkSize();
            Assert.Equal(40, meter.averageBytesPerMilliSec);
            Assert.Equal(32000, meter.ChunkSize);

            // 5000 bytes in 1000 ms would size the chunk below 16384, so the 16 KB floor applies.
            meter.ChunkSize = 5000;
            meter.StartTime = DateTime.Now.AddMilliseconds(-1000);
            meter.AutoSetChunkSize();
            Assert.Equal(16384, meter.ChunkSize);

            meter.ChunkSize = 5000;
            // A start time an hour ahead makes the elapsed time negative; the size still falls
            // back to 16384.
            meter.StartTime = DateTime.Now.AddHours(1);
            meter.AutoSetChunkSize();
            Assert.Equal(16384, meter.ChunkSize);
        }

        [Fact]
        public void RemainingTimeIsEmptyWithoutSpeedElseHoursMinutesSeconds()
        {
            ClsProgressMeter meter = new ClsProgressMeter();
            // With no measured speed the text is empty; at 50 bytes/ms, 3000000 bytes take 60000
            // ms, shown as 00:01:00, and 50 × 3661000 bytes take 3661 s, shown as 01:01:01.
            Assert.Equal("", meter.GetRemainingTime(3000000));
            meter.averageBytesPerMilliSec = 50;
            Assert.Equal("00:01:00", meter.GetRemainingTime(3000000));
            Assert.Equal("01:01:01", meter.GetRemainingTime(50L * 3661000));
        }

        /// <summary>
        /// Each row pairs a speed in bytes/ms with the bar's expected ForeColor, one row per speed
        /// band.
        /// </summary>
        [Theory]
        [InlineData(9, 200, 0, 30)]
        [InlineData(12, 209, 175, 16)]
        [InlineData(20, 180, 180, 30)]
        [InlineData(40, 131, 162, 24)]
        [InlineData(50, 110, 228, 5)]
        public void MeterColourFollowsTheSpeedBand(long lBytesPerMilliSec, int R, int G, int B)
        {
            ClsProgressMeter meter = new ClsProgressMeter();
            meter.averageBytesPerMilliSec = lBytesPerMilliSec;
            using (ProgressBar bar = new ProgressBar())
            {
                meter.SetMeterColor(bar);
                Assert.Equal(Color.FromArgb(R, G, B).ToArgb(), bar.ForeColor.ToArgb());
            }
        }

        [Fact]
        public void LockedFileIsInUseAfterTheProcessOfItsNameIsStoppedOnce()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "UpdateLock-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            // Two copies of sleep: lockholder matches the locked file's name without extension,
            // and lockholder-other only shares the prefix.
            File.Copy("/bin/sleep", Path.Combine(sFolder, "lockholder"));
            File.Copy("/bin/sleep", Path.Combine(sFolder, "lockholder-other"));
            string sLocked = Path.Combine(sFolder, "lockholder.dll");
            File.WriteAllText(sLocked, "");
            using (Process holder = Process.Start(Path.Combine(sFolder, "lockholder"), "60"))
            using (Process other = Process.Start(Path.Combine(sFolder, "lockholder-other"), "60"))
            {
                try
                {
                    // FileShare.None holds the lock from the test process itself; FileIsInUse runs
                    // in a task so a hang fails the 10 s wait instead of blocking the run.
                    using (new FileStream(sLocked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        Task<bool> check = Task.Run(() => new ClsDistribution(null).FileIsInUse(new FileInfo(sLocked)));
                        Assert.True(check.Wait(10000));
                        Assert.True(check.Result);
                    }
                    // Afterwards the process named lockholder has been stopped, while
                    // lockholder-other, whose name only starts the same, is left running.
                    Assert.True(holder.WaitForExit(5000));
                    Assert.False(other.HasExited);
                }
                finally
                {
                    if (!other.HasExited)
                        other.Kill();
                    Directory.Delete(sFolder, true);
                }
            }
        }

        [Fact]
        public void ZipEntryOutsideTheUpdateFolderIsNotExtracted()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "UpdateZip-" + Guid.NewGuid().ToString("N"));
            string sUpdate = Path.Combine(sFolder, "Update");
            Directory.CreateDirectory(sUpdate);
            string sZip = Path.Combine(sUpdate, "update.zip");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(sZip)))
            {
                // The second entry's ../ would escape Update; ExtractZipFile is expected to return
                // 1, for the one entry written, leave nothing in the parent folder and delete the
                // zip.
                foreach (string sEntry in new[] { "1_App.txt", "../2_Outside.txt" })
                {
                    zip.PutNextEntry(new ZipEntry(sEntry));
                    byte[] data = Encoding.ASCII.GetBytes(sEntry);
                    zip.Write(data, 0, data.Length);
                }
            }
            try
            {
                ClsDistribution distribution = new ClsDistribution(new FileInfo(sZip));
                distribution.SetControls(new Label());
                Assert.Equal(1, distribution.ExtractZipFile());
                Assert.Equal("1_App.txt", File.ReadAllText(Path.Combine(sUpdate, "1_App.txt")));
                Assert.False(File.Exists(Path.Combine(sFolder, "2_Outside.txt")));
                Assert.False(File.Exists(sZip));
            }
            finally
            {
                Directory.Delete(sFolder, true);
            }
        }
    }
}
