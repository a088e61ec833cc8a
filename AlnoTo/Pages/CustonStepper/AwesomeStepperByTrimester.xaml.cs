/*
 * Cycles a label through five trimester names: taps on the left step backward and taps on the
 * right step forward, wrapping at each end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlnoTo.Pages.CustonStepper
{
    public partial class AwesomeStepperByTrimester : Grid
    {
        #region Containers

        /// <summary>
        /// Display order of the names; both tap handlers map the current label back to a position
        /// in this list.
        /// </summary>
        List<string> Trimesters;

        #endregion

        public AwesomeStepperByTrimester()
        {
            InitializeComponent();

            LabelChange.Text = "Trimestre 1";
            Trimesters = new List<string>()
            {
                "Trimestre 1",
                "Trimestre 2",
                "Trimestre 3",
                "Trimestre 4",
                "Trimestre 5"
            }; 
        }

        private void TapGestureRecognizer_OnTappedLeft(object sender, EventArgs e)
        {
            // Going back from the first trimester wraps to the fifth.
            if (LabelChange.Text== "Trimestre 1")
            {
                LabelChange.Text = Trimesters[4];
            }
            else
            {
                // Example: "Trimestre 3" matches index 2, so the label becomes index 1, "Trimestre
                // 2"; text not in the list gives -1 and the indexer throws.
                var indexOf = Trimesters.FindLastIndex(c => c.Contains(LabelChange.Text));
                LabelChange.Text = Trimesters[indexOf - 1];
            }
        }

        private void TapGestureRecognizer_OnTappedRight(object sender, EventArgs e)
        {
            // Going forward from the fifth wraps to the first; otherwise, for example, "Trimestre
            // 2" at index 1 becomes "Trimestre 3".
            if (LabelChange.Text == "Trimestre 5")
            {
                LabelChange.Text = Trimesters[0];
            }
            else
            {
                var indexOf = Trimesters.FindIndex(c => c.Contains(LabelChange.Text));
                LabelChange.Text = Trimesters[indexOf + 1];
            }
        }
    }
}
