/*
 * Lists review requests through its own QualificationReviewStatusPageViewModel, created here and
 * not taken from MainViewModel. It cancels the review whose button is pressed.
 */
using System;
using AlnoTo.Model;
using AlnoTo.ViewModel;
using Xamarin.Forms;

namespace AlnoTo.Pages
{
    public partial class QualificationReviewStatusPage : ContentPage
    {
        public QualificationReviewStatusPage()
        {
            InitializeComponent();
            BindingContext = new QualificationReviewStatusPageViewModel();
        }

        async void ButtonCancel_OnClicked(object sender, EventArgs e)
        {
            // Each row's button inherits the row's item as BindingContext, so the cast yields that
            // row's review.
            var review = (QualificationFinalReviewModel)((Button)sender).BindingContext;
            await ((QualificationReviewStatusPageViewModel)BindingContext).CancelRevision(review.RevisionId);
        }
    }
}
