/*
 * Slides an indicator box between the left and right halves of this grid when its two tap targets
 * are pressed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlnoTo.ViewModel;

namespace AlnoTo.Pages.CustonTabbedPage
{
    public partial class AwesomeTabbedPage : Grid
    {
        #region Containers
        private readonly SubjectsViewModel _subjectsViewModel;

        #endregion

        public AwesomeTabbedPage()
        {
            InitializeComponent();

          
            _subjectsViewModel = new SubjectsViewModel(false,true);
            efectload();
        }

        private void efectload()
        {

        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Example: with Width 360 the box must sit exactly at 180 to move; it then animates to
            // 0 in 10 ms steps over 100 ms, and the finish callback pins it at 0.
            var nextObject = Width/2;
            if (BoxViewEffect.TranslationX==nextObject)
            {
                new Animation((v => BoxViewEffect.TranslationX=v),nextObject,0).Commit(this,"SimpleAnimation",10,100, Easing.Linear,(v,c) => BoxViewEffect.TranslationX=0, ()=> false);
            }

        }

        private void TapGestureRecognizer_OnTappedBack(object sender, EventArgs e)
        {
            var nextObject = Width;
            var OneSeccionWidth = nextObject / 2;
            // Moves only from the left position; the repeat callback returns false, so the slide
            // to half the width plays once.
            if (BoxViewEffect.TranslationX == 0)
            {
                new Animation((v => BoxViewEffect.TranslationX = v), 0, OneSeccionWidth).Commit(this, "SimpleAnimation", 10, 100, Easing.Linear, (v, c) => BoxViewEffect.TranslationX = OneSeccionWidth, () => false);
            }
        }
    }
}
