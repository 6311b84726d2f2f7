/*
 * Shows real modal MsgBox boxes and answers them by clicking buttons from a WinForms timer. This
 * works because each Show call blocks until its box closes. Answer starts the timer before calling
 * show, and the box's modal loop dispatches the Tick events on the same thread. The header strings
 * are static and shared by every MsgBox call, so the test sets them at the start and resets them
 * to null in finally.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Yaulw.WinForms;

public class MsgBoxTests
{
    /// <summary>
    /// Shows a box through show, answers it from a WinForms timer with the button named answer,
    /// and gives the box's title.
    /// </summary>
    static string Answer(System.Func<DialogResult> show, string answer, out DialogResult result)
    {
        string title = null;
        // Counts the ticks on which a box was open but had no matching button; 50 ticks at 100 ms
        // give about five seconds before the box is closed.
        int ticks = 0;
        using (Timer timer = new Timer { Interval = 100 })
        {
            timer.Tick += (sender, e) =>
            {
                // The newest open form is taken to be the box that show just opened.
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault();
                // Removes "&" because mnemonic markers such as "&No" are part of the button text.
                Button button = box == null ? null : box.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
                // While no form is open this waits without limit; a missing button is waited for
                // only while ticks stays under 50.
                if (box == null || (button == null && ++ticks < 50))
                    return;
                // Stops first, so no further tick acts on a later box.
                timer.Stop();
                title = box.Text;
                if (button != null)
                    button.PerformClick();
                else
                    box.Close();    // no such button: the test fails instead of waiting
            };
            timer.Start();
            // Blocks until the box closes, and the timer's Tick runs inside this call.
            result = show();
        }
        return title;
    }

    [Fact]
    public void ShowsBoxesWithTheirHeadersAndTitles()
    {
        MsgBox.MsgBox_InfoTitleHeader = "Info";
        MsgBox.MsgBox_InfoHeader = "Header";
        MsgBox.MsgBox_InfoFooter = "Footer";
        MsgBox.MsgBox_ErrorTitleHeader = "Error";
        MsgBox.MsgBox_FatalErrorTitleHeader = "Fatal";
        try
        {
            DialogResult result;
            // The box title is the title header followed by the caller's title in parentheses:
            // "Info" + " (Save)".
            Assert.Equal("Info (Save)", Answer(() => MsgBox.ShowInfo("Save", "Saved.", MessageBoxButtons.YesNo), "No", out result));
            Assert.Equal(DialogResult.No, result);

            Assert.Equal("Fatal (Load)", Answer(() => MsgBox.ShowFatalError("Load", string.Join(" ", Enumerable.Repeat("abcdefg", 20))), "OK", out result));
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("Error", Answer(() => MsgBox.ShowError("", "Failed."), "OK", out result));
            // The cast picks the overload that takes an owner window, here with no owner.
            Assert.Equal("Info (None)", Answer(() => MsgBox.ShowInfo((IWin32Window)null, "None", "No owner."), "OK", out result));
            Assert.Equal(DialogResult.OK, result);
        }
        finally
        {
            MsgBox.MsgBox_InfoTitleHeader = MsgBox.MsgBox_InfoHeader = MsgBox.MsgBox_InfoFooter = null;
            MsgBox.MsgBox_ErrorTitleHeader = MsgBox.MsgBox_FatalErrorTitleHeader = null;
        }
    }
}
