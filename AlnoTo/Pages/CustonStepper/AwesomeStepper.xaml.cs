/*
 * Cycles a label through five weekday names in response to left and right taps, wrapping from the
 * first name to the last and from the last to the first. Each handler finds the current label text
 * in Days and shows the neighbouring entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoTo.Pages.CustonStepper
{
	public partial class AwesomeStepper : Grid
	{
        /// <summary>
        /// A fixed, ordered list of five names. The wrap checks in both handlers depend on index 0
        /// and index 4.
        /// </summary>
        private List<string> Days;

		public AwesomeStepper()
		{
            InitializeComponent();

            // The label starts on the middle entry, which is index 2 of Days.
            LabelChange.Text = "Miércoles";
            Days = new List<string>
            {
                "Lunes",
                "Martes",
                "Miércoles",
                "Jueves",
                "Viernes"
            };
            
        }

        private void TapGestureRecognizer_OnTappedLeft(object sender, EventArgs e)
        {
            // The first entry wraps around to the last, at index 4.
            if (LabelChange.Text == "Lunes")
            {
                LabelChange.Text = Days[4];
                return;
            }
            // Finds the entry that contains the current text. For example, Martes is at index 1,
            // so the label shows index 0, Lunes.
            var d = Days.FindLastIndex(c => c.Contains(LabelChange.Text));
            LabelChange.Text = Days[(d - 1)];
        }

        private void TapGestureRecognizer_OnTappedRight(object sender, EventArgs e)
        {
            // The last entry wraps around to the first, at index 0.
            if (LabelChange.Text == "Viernes")
            {
                LabelChange.Text = Days[0];
                return;
            }
            // For example, Jueves is at index 3, so the label becomes index 4, Viernes.
            var d = Days.FindIndex(c => c.Contains(LabelChange.Text));
            LabelChange.Text = Days[(d + 1)];
        }
    }
}
