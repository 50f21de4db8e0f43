/*
 * Bindable holder for a window's state and size, with change notification supplied by DevExpress
 * ViewModelBase.
 */
using System.Windows;
using DevExpress.Mvvm;

namespace SccmManager.Loader.Model
{
    public class WindowStateObject : ViewModelBase
    {
        public WindowState WindowState
        {
            get => GetValue<WindowState>();
            set => SetValue(value);
        }

        public double Width
        {
            get => GetValue<double>();
            set => SetValue(value);
        }

        public double Height
        {
            get => GetValue<double>();
            set => SetValue(value);
        }

        public WindowStateObject()
        {
            // A new object starts minimized, while Width and Height stay 0 until set.
            WindowState = WindowState.Minimized;
        }

    }
}
