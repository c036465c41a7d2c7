using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace PageDump.Tests
{
    public class PageFileAdapterTests : IDisposable
    {
        // Four pages less some bytes: more than one 8192-byte read buffer and not a multiple of it.
        private readonly byte[] _data = new byte[4 * 4096 - 100];
        private readonly string _path = Path.GetTempFileName();

        public PageFileAdapterTests()
        {
            for (int i = 0; i < _data.Length; i++)
            {
                _data[i] = (byte)(i % 251);
            }
            File.WriteAllBytes(_path, _data);
        }

        public void Dispose()
        {
            File.Delete(_path);
        }

        [Fact]
        public async Task OpenedFileGivesSlotDataFromPageHeaderSlotAndOffset()
        {
            PageFileAdapter adapter = new PageFileAdapter();
            await adapter.OpenFileAsync(_path);

            Assert.True(adapter.IsOpen);
            Assert.Equal(_path, adapter.FilePath);
            // Page 2, header 96, slot 3 of 100 bytes, offset 4 starts at byte 8592.
            Assert.Equal(_data[8592..8602], adapter.GetSlotData(2, 3, 96, 100, 4, 10));
            Assert.Equal(_data[96..100], adapter.GetSlotData(0, 0, 96, 100, 0, 4));
            // The file's last bytes, read in the final short buffer.
            Assert.Equal(_data[^4..], adapter.GetSlotData(3, 38, 96, 100, 96, 4));
        }

        [Fact]
        public async Task BadSlotsRangesAndFilesThrow()
        {
            PageFileAdapter adapter = new PageFileAdapter();
            Assert.Throws<InvalidOperationException>(() => adapter.GetSlotData(0, 0, 0, 100, 0, 4));

            await adapter.OpenFileAsync(_path);
            // Header 96 and slot 100 leave room for slots 0 to 39 in a page.
            Assert.Equal(_data[(4096 + 96 + 3900)..(4096 + 96 + 4000)], adapter.GetSlotData(1, 39, 96, 100, 0, 100));
            Assert.Throws<ArgumentException>(() => adapter.GetSlotData(1, 40, 96, 100, 0, 4));
            Assert.Throws<PageFileAdapterException>(() => adapter.GetSlotData(3, 39, 96, 100, 0, 4));

            await Assert.ThrowsAsync<PageFileAdapterException>(() => adapter.OpenFileAsync(_path + ".missing"));
            Assert.False(adapter.IsOpen);
        }
    }
}
