// Stand-in for the SegmentedControl.FormsPlugin package (not served here): a bar of text segments
// whose selected index is bindable and raises ValueChanged when it changes.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SegmentedControl.FormsPlugin.Abstractions
{
    public class SegmentedControlOption : View
    {
        public string Text { get; set; }
    }

    [ContentProperty(nameof(Children))]
    public class SegmentedControl : View
    {
        public static readonly BindableProperty SelectedSegmentProperty = BindableProperty.Create(
            nameof(SelectedSegment), typeof(int), typeof(SegmentedControl), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((SegmentedControl)bindable).ValueChanged?.Invoke(bindable, new ValueChangedEventArgs { NewValue = (int)newValue }));

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public IList<SegmentedControlOption> Children { get; } = new List<SegmentedControlOption>();

        public int SelectedSegment
        {
            get => (int)GetValue(SelectedSegmentProperty);
            set => SetValue(SelectedSegmentProperty, value);
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }
}
