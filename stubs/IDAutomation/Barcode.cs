// Stand-in for IDAutomation's linear barcode control, written from SMARTQC PrintBarcodePage.xaml.cs: Code 39 with a mod-43 check character, bars from ZXing.Net.
using System.Drawing;
using ZXing.OneD;

namespace IDAutomation.Windows.Forms.LinearBarCode
{
    /// <summary>
    /// PrintBarcodePage only creates it, sets properties and calls PaintOnGraphics (never adds it to a form),
    /// so it is a plain class and its encoding runs without GDI.
    /// </summary>
    public class Barcode
    {
        public enum Symbologies { Code39C }

        private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
        private const float Module = 1f, BarHeight = 40f, FontSize = 8f; // in the Graphics' page units (1/100 inch when printing)

        public Symbologies SymbologyID { get; set; }
        /// <summary>Kept as set; ZXing's Code 39 writer draws wide elements at 2 x narrow.</summary>
        public string NarrowToWideRatio { get; set; }
        public bool ShowText { get; set; }
        public string DataToEncode { get; set; }

        /// <summary>The mod-43 check character, or null when the data has a character outside the 43-character Code 39 set.</summary>
        public static char? CheckCharacter(string data)
        {
            int sum = 0;
            foreach (char c in data)
            {
                int i = Alphabet.IndexOf(c);
                if (i < 0) return null;
                sum += i;
            }
            return Alphabet[sum % 43];
        }

        /// <summary>The modules (true = bar) of *data+check*; data outside the 43-character set goes through ZXing's full-ASCII mode without a check character.</summary>
        public static bool[] Encode(string data)
        {
            data = data ?? "";
            char? check = CheckCharacter(data);
            return new Code39Writer().encode(check.HasValue ? data + check.Value : data);
        }

        public void PaintOnGraphics(Graphics g, float x, float y)
        {
            bool[] bars = Encode(DataToEncode);
            for (int i = 0; i < bars.Length; i++)
            {
                if (!bars[i]) continue;
                int start = i;
                while (i + 1 < bars.Length && bars[i + 1]) i++;
                g.FillRectangle(Brushes.Black, x + start * Module, y, (i - start + 1) * Module, BarHeight);
            }
            if (!ShowText) return;
            using (Font font = new Font("Arial", FontSize))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center })
                g.DrawString(DataToEncode ?? "", font, Brushes.Black, x + bars.Length * Module / 2, y + BarHeight, format);
        }
    }
}
