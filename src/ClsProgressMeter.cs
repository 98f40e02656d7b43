using System;
using System.Windows.Forms;
using System.Drawing;
namespace UpdateEngine
{
    /// <summary>
    /// Tracks download speed to adapt the chunk size, estimate the remaining time and pick the
    /// progress bar color.
    /// </summary>
    class ClsProgressMeter
    {
        #region Progress bar color constants

        const int VeryHigh = 100; //maximum download speed
        const int High = 65; //above average network connection
        const int Good = 50; //Slightly above average
        const int Medium = 40; //Average 
        const int Low = 30; //Slightly below Average
        const int VeryLow = 10; // minimum speed
        #endregion

        /// <summary>
        /// Target duration in milliseconds for one chunk; the chunk size is chosen so that one
        /// chunk takes about this long.
        /// </summary>
        private double PreferredTransferDuration;
        
        public long ChunkSize;        
        
        /// <summary>
        /// Time when chunk download started
        /// </summary>
        public DateTime StartTime = new DateTime();
        /// <summary>
        /// Avarage number of bytes downloaded in one millisecond
        /// </summary>
        public long averageBytesPerMilliSec = 0;
        /// <summary>
        /// Number of chunks afte which the ChunkSize is to selected
        /// </summary>
        public int ChunkSizeSampleInterval;
        /// <summary>
        /// Flag to block background thread until completion of first chunk
        /// </summary>
        public bool bIsOperationRunning;

        public int iAttempt;

        public ClsProgressMeter()
        {
            PreferredTransferDuration = 800;
            ChunkSize = 1024 * 16; // Inital chunk size - 16KB
            averageBytesPerMilliSec = 0;
            ChunkSizeSampleInterval = 2;
            bIsOperationRunning = false;
            iAttempt = 0;
        }

        /// <summary>
        /// Optimise Chunk size for better bandwidth utilisation. 
        /// The optimised chunk size would result in each download taking a preferred amt of time
        /// </summary>
        public void AutoSetChunkSize()
        {
            try
            {
                long TimeTakenToDownloadInMs = Convert.ToInt64(DateTime.Now.Subtract(StartTime).TotalMilliseconds);
                // Integer division truncates, so below 1 byte/ms the speed becomes 0; a zero
                // elapsed time throws, and the catch then restores 16KB.
                averageBytesPerMilliSec = ChunkSize / TimeTakenToDownloadInMs; //Actual Download Speed - Bytes/ms;

                // Example: at 40 bytes/ms, 40 * 800 = 32000 bytes for the next chunk.
                long BytesToDownloadPerInterval = Convert.ToInt64(averageBytesPerMilliSec * PreferredTransferDuration);

                // A target of 10KB or less is raised to 16KB rather than shrinking the chunk
                // further.
                if (BytesToDownloadPerInterval <= 1024 * 10)
                {
                   ChunkSize = 1024 * 16; //To prevent further slowing down (Minimum 16KB)
                }
                else
                {
                   ChunkSize = BytesToDownloadPerInterval; //Better ChunkSize (Time-threshold based)
                }
            }
            catch (Exception)
            {
                ChunkSize = 1024 * 16; //Set to default chunk size
            }            
        }

        /// <summary>
        /// Get remaining time in the format "hh:mm:ss"
        /// </summary>
        /// <param name="NoOfRemainingBytes"></param>
        /// <returns>Remaining time in the format "hh:mm:ss"</returns>
        public string GetRemainingTime(long NoOfRemainingBytes)
        {
            string RemainingTime = "";           

            // A zero speed returns an empty string rather than dividing by zero.
            if (averageBytesPerMilliSec == 0)
                return "";

            // The speed is in bytes per millisecond, so dividing by 1000 gives seconds. Example:
            // 3,000,000 bytes at 50 bytes/ms gives 60 s, shown as "00:01:00".
            long RemainingTimeInSec = NoOfRemainingBytes / averageBytesPerMilliSec / 1000;
            int hh = (int)(RemainingTimeInSec / 3600);
            int mm = (int)(RemainingTimeInSec / 60 - hh * 60);
            int ss = (int)(RemainingTimeInSec - mm * 60 - hh * 3600);
            RemainingTime = string.Format("{0:00}:{1:00}:{2:00}", hh, mm, ss);            
            return RemainingTime;
        }

        /// <summary>
        /// Dynamically set color for the ProgressBar
        /// </summary>
        /// <param name="progressBar"></param>
        public void SetMeterColor(ProgressBar progressBar)
        {
            try
            {
                long BytesPerInterval = Convert.ToInt64(averageBytesPerMilliSec * PreferredTransferDuration);
                // Dividing by 1024 happens before multiplying by 2. Example: 40 bytes/ms * 800 =
                // 32000 bytes, then 32000 / 1024 = 31, then * 2 = 62, which falls in the Good
                // band.
                long BytesPerIntervalInKB = BytesPerInterval / 1024 * 2; //(Convert Bytes to KBits)

                int R = 0; //Red component
                int G = 0; //Green component
                int B = Low; //Blue component

                // The bands are contiguous and cover every value, so exactly one color is picked;
                // B starts at Low (30) for the bands that do not set it.
                if (BytesPerIntervalInKB < 15) //Very Low
                {
                    R = 200; G = 0; //Red
                }
                else if (BytesPerIntervalInKB >= 15 && BytesPerIntervalInKB < 30) //Low
                {
                    R = 209; G = 175; B = 16; //Golden
                }
                else if (BytesPerIntervalInKB >= 30 && BytesPerIntervalInKB < 50) //Medium
                {
                    R = 180; G = 180; B = Low; 
                }
                else if (BytesPerIntervalInKB >= 50 && BytesPerIntervalInKB < 75) //Good
                {
                    R = 131; G = 162; B = 24; //Green
                }
                else if (BytesPerIntervalInKB >= 75) //High
                {
                    G = 228; R = 110; B = 05; //SkyGreen
                }
                progressBar.ForeColor = Color.FromArgb(R, G, B);
            }
            catch (Exception)
            {
            }
        }
    }
}
