/*
 * Holds an entire file in memory and copies byte ranges out of it by page number, slot index and
 * offset within the slot, using 4096-byte pages. OpenFileAsync must succeed before GetSlotData
 * will read, and both wrap I/O and copy failures in PageFileAdapterException.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace PageDump
{
    public class PageFileAdapterException : Exception
    {
        /// <summary>
        /// Reuses the inner exception's message, so callers see the underlying error text.
        /// </summary>
        public PageFileAdapterException(Exception InnerException) : base(InnerException.Message, InnerException)
        {
        }
    }

    public class PageFileAdapter
    {
        private const int BUFFER_SIZE = 8192;
        private byte[] _fileData;

        public bool IsOpen { get; private set; }
        public string FilePath { get; private set; }

        public async Task OpenFileAsync(string Path)
        {
            try
            {
                // Set before reading, so FilePath holds the attempted path even when the open
                // fails.
                FilePath = Path;
                using (FileStream file = File.OpenRead(Path))
                {
                    _fileData = new byte[file.Length];

                    byte[] buffer = new byte[BUFFER_SIZE];
                    int bytesCount = 0;
                    long targetIndex = 0;
                    // Reads continue while each read fills the whole buffer. For example, a
                    // 20000-byte file is read as 8192, 8192 and 3616 bytes.
                    do
                    {
                        bytesCount = await file.ReadAsync(buffer, 0, BUFFER_SIZE);
                        Array.Copy(buffer, 0, _fileData, targetIndex, bytesCount);
                        targetIndex += bytesCount;
                    } while (bytesCount == BUFFER_SIZE);
                }

                IsOpen = true;
            }
            catch (Exception err)
            {
                // Marks the adapter unusable after a failed open, even if an earlier file was
                // loaded.
                IsOpen = false;
                throw new PageFileAdapterException(err);
            }
        }

        public byte[] GetSlotData(int PageNum, int SlotNum, int PageHeadLength, int SlotLength, int DataOffset, int DataLength)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException();
            }

            byte[] r = new byte[DataLength];

            // Only checks that the whole slot fits inside the page. For example, slot 100 with
            // 40-byte slots and a 96-byte header gives 101*40+96 = 4136 > 4096 and is rejected.
            if ((SlotNum + 1) * SlotLength + PageHeadLength > 4096)
            {
                throw new ArgumentException();
            }

            try
            {
                // Example: page 2, header 96, slot 3 of length 40 and offset 8 give 8192+96+120+8
                // = 8416. Reading past the file's end makes Array.Copy throw.
                long StartPtr = PageNum * 4096 + PageHeadLength + SlotNum * SlotLength + DataOffset;
                Array.Copy(_fileData, StartPtr, r, 0, DataLength);
            }
            catch (Exception err)
            {
                throw new PageFileAdapterException(err);
            }

            return r;
        }
    }
}
