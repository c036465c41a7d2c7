/*
 * Loads a file through PageFileAdapter, splits one 4096-byte page into fixed-length slots, and
 * shows one list entry per slot holding a chosen byte range. Selecting an entry shows its bytes
 * through SlotDataConverter, and a second range inside those bytes (the vector) can be shown as
 * converted text, UTF-8 and signed and unsigned integers. The Dump button is enabled only after a
 * successful open. The lastVector flag links vector decoding to selection, so a successful vector
 * decode repeats on each new selection until a decode fails.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace PageDump
{
    /// <summary>
    /// One list row: the slot index within the page and the bytes the adapter copied out of that
    /// slot.
    /// </summary>
    public class SlotViewModel
    {
        public int SlotNum { get; set; }

        public byte[] SlotData { get; set; }
    }

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private PageFileAdapter adapter = new PageFileAdapter();

        public MainWindow()
        {
            InitializeComponent();
        }

        private async void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                if (dialog.ShowDialog() == true)
                {
                    await adapter.OpenFileAsync(dialog.FileName);
                }
            }
            catch
            {
                MessageBox.Show("页面文件打开失败", "错误");
                Title = "页面内容浏览器 - 未打开文件";
                lstItems.ItemsSource = null;
                btnDump.IsEnabled = false;
                return;
            }
            finally
            {
                // The finally block also runs after the catch block's return and after a cancelled
                // dialog, so decoded text from an earlier selection is cleared on every path.
                lblData.Text = "没有数据";
                lblVectorData.Text = "没有数据";
                lblVectorDataString.Text = "没有数据";
                lblVectorDataDecimal.Text = "没有数据";
                lblVectorDataUDecimal.Text = "没有数据";
            }

            // A cancelled dialog leaves the window as it was while no file is open.
            if (!adapter.IsOpen)
            {
                return;
            }

            Title = "页面内容浏览器 - " + adapter.FilePath;
            // Clears the previous file's slots so they are not shown as if they belonged to the
            // new file.
            lstItems.ItemsSource = null;
            btnDump.IsEnabled = true;
        }

        private void btnDump_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int pageNum = Convert.ToInt32(txtPageNum.Text);
                int pageHeaderLength = Convert.ToInt32(txtFrontLength.Text);
                int slotLength = Convert.ToInt32(txtSlotLength.Text);
                int dataOffset = Convert.ToInt32(txtDataOffset.Text);
                int dataLength = Convert.ToInt32(txtDataLength.Text);

                // Leftover bytes that cannot fill a whole slot are ignored, e.g. a 96-byte header
                // and 40-byte slots give (4096-96)/40 = 100 slots. A slot length of zero throws
                // and reaches the catch block.
                int count = (4096 - pageHeaderLength) / slotLength;


                List<SlotViewModel> list = new List<SlotViewModel>();

                for (int i = 0; i < count; i++)
                {
                    SlotViewModel viewModel = new SlotViewModel();
                    viewModel.SlotNum = i;
                    // If any slot read throws, ItemsSource is never reassigned, so the list keeps
                    // its previous contents.
                    viewModel.SlotData = adapter.GetSlotData(pageNum, i, pageHeaderLength, slotLength, dataOffset, dataLength);

                    list.Add(viewModel);
                }

                lstItems.ItemsSource = list;
            }
            catch
            {
                MessageBox.Show("页面文件分析失败", "错误");
            }
        }

        private void lstItems_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // With no selection (for example after ItemsSource is cleared) the cast gives
                // null, and the resulting exception is swallowed so the labels keep their old
                // text.
                lblData.Text = (string)new SlotDataConverter().Convert((lstItems.SelectedItem as SlotViewModel).SlotData, null, null, null);

                // Repeats the last successful vector decode, with the same offset and length, on
                // the newly selected slot.
                if (lastVector)
                {
                    btnDumpVector_Click(null, null);
                }
            }
            catch
            { }
        }

        private void btnDumpVector_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with ToInt32, so a value outside int range fails even though it is stored
                // in a long.
                long slotVectorOffset = Convert.ToInt32(txtVectorOffset.Text);
                long slotVectorLength = Convert.ToInt32(txtVectorLength.Text);
                byte[] v = new byte[slotVectorLength];
                // Throws when the offset plus the length runs past the slot's bytes. The catch
                // block then clears the vector labels.
                Array.Copy((lstItems.SelectedItem as SlotViewModel).SlotData, slotVectorOffset, v, 0, slotVectorLength);

                lblVectorData.Text = (string)new SlotDataConverter().Convert(v, null, null, null);
                try
                {
                    lblVectorDataString.Text = Encoding.UTF8.GetString(v);
                }
                catch
                {
                    lblVectorDataString.Text = "没有数据";
                }
                // BitConverter reads in the machine's byte order, so on x86 or x64 the four bytes
                // 01 00 00 00 show as 1 in both labels. Any other length shows no integer.
                switch (slotVectorLength)
                {
                    case 2:
                        lblVectorDataDecimal.Text = BitConverter.ToInt16(v, 0).ToString();
                        lblVectorDataUDecimal.Text = BitConverter.ToUInt16(v, 0).ToString();
                        break;
                    case 4:
                        lblVectorDataDecimal.Text = BitConverter.ToInt32(v, 0).ToString();
                        lblVectorDataUDecimal.Text = BitConverter.ToUInt32(v, 0).ToString();
                        break;
                    case 8:
                        lblVectorDataDecimal.Text = BitConverter.ToInt64(v, 0).ToString();
                        lblVectorDataUDecimal.Text = BitConverter.ToUInt64(v, 0).ToString();
                        break;
                    default:
                        lblVectorDataDecimal.Text = "没有数据";
                        lblVectorDataUDecimal.Text = "没有数据";
                        break;
                }

                // Only a decode that succeeds turns automatic re-decoding on. The catch block
                // turns it off.
                lastVector = true;
            }
            catch
            {
                lastVector = false;
                MessageBox.Show("分量分析失败", "错误");
                lblVectorData.Text = "没有数据";
                lblVectorDataString.Text = "没有数据";
                lblVectorDataDecimal.Text = "没有数据";
                lblVectorDataUDecimal.Text = "没有数据";
            }
        }

        private bool lastVector = false;
    }
}
