/*
 * Exercises the Main form through reflection, reading its private fields by name and calling its
 * protected and private handlers so no window has to be shown or clicked. The tests check the
 * form's border style and region, the meter handler's labels, the process list, the checkbox that
 * switches tmrFree, the minimise and close buttons, and a pointer box round trip through
 * LicenseData.PointerConverter.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ramtemizleyici;
using Xunit;

public class MainTests
{
    private static T Field<T>(Main form, string name)
    {
        // GetField returns null for an unknown name, so a misspelled field surfaces as
        // NullReferenceException, and a wrong T as InvalidCastException.
        return (T)typeof(Main).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    /// <summary>Raises the button's Click as a mouse click does, on a form that need not be on screen.</summary>
    private static void Click(Main form, string button)
    {
        typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<Button>(form, button), new object[] { EventArgs.Empty });
    }

    [Fact]
    public void FormBuildsItsNamedControlsAndRoundedRegion()
    {
        using (Main form = new Main())
        {
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            Assert.NotNull(form.Region);
            // Every private Control field of Main must also sit in form.Controls under a key equal
            // to the field name, and be that same instance.
            foreach (FieldInfo field in typeof(Main).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (typeof(Control).IsAssignableFrom(field.FieldType))
                    Assert.Same(form.Controls[field.Name], field.GetValue(form));
            }
        }
    }

    [Fact]
    public void MeterTickFillsBarsAndLabels()
    {
        using (Main form = new Main())
        {
            Assert.True(Field<Timer>(form, "tmrDeger").Enabled);
            // The handler is invoked directly with a null sender, so the test need not wait for
            // the timer to tick.
            typeof(Main).GetMethod("tmrDeger_Tick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
            Assert.Equal("%" + Field<ProgressBar>(form, "pbRAM").Value, Field<Label>(form, "label1").Text);
            Assert.Equal("%" + Field<ProgressBar>(form, "pbCPU").Value, Field<Label>(form, "label2").Text);
        }
    }

    [Fact]
    public void FreeButtonListsTheRunningProcesses()
    {
        using (Main form = new Main())
        {
            Click(form, "btnFree");
            Assert.Contains(Process.GetCurrentProcess().ProcessName, Field<ListBox>(form, "Log").Items.Cast<string>());
        }
    }

    [Fact]
    public void AutoFreeBoxTurnsTheTimerOnAndOff()
    {
        using (Main form = new Main())
        {
            CheckBox chkFree = Field<CheckBox>(form, "chkFree");
            Timer tmrFree = Field<Timer>(form, "tmrFree");
            Assert.False(tmrFree.Enabled);
            chkFree.Checked = true;
            Assert.True(tmrFree.Enabled);
            chkFree.Checked = false;
            Assert.False(tmrFree.Enabled);
        }
    }

    [Fact]
    public void WindowButtonsMinimiseAndClose()
    {
        // Not in a using block, because clicking button30 disposes the form itself.
        Main form = new Main();
        Click(form, "button29");
        Assert.Equal(FormWindowState.Minimized, form.WindowState);
        Click(form, "button30");
        Assert.True(form.IsDisposed);
    }

    [Fact]
    public unsafe void PointerBoxesAndUnboxesToTheSameAddress()
    {
        int value = 7;
        object boxed = LicenseData.PointerConverter.BoxPointer(&value);
        // Compares the unboxed address with the original, so the round trip must return the exact
        // same pointer.
        Assert.True(LicenseData.PointerConverter.UnboxPointer(boxed) == &value);
    }
}
