using System.Windows.Controls;

namespace MainApp.Views
{
    public static class RichTextBoxHelper
    {
        /// <summary>
        /// Makes the box at least as high as the given number of lines of its font.
        /// </summary>
        public static void SetMinimumLinesOfText(RichTextBox box, int lines)
        {
            box.MinHeight = lines * box.FontSize * box.FontFamily.LineSpacing + box.Padding.Top + box.Padding.Bottom;
        }
    }
}
