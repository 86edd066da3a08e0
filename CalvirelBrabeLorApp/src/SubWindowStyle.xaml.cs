/*
 * Turns OK and Cancel button clicks in a shared window template into closing the hosting window
 * with a true or false result. The button's templated parent, a ContentPresenter, must itself sit
 * in the template of a window implementing IWindow.
 */
using System;
using System.Windows.Controls;
using System.Windows;
namespace Calvirel.BrabeLor
{
    public partial class SubWindowStyle:ResourceDictionary
    {
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            InvokeBaseFunction(sender, true);
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            InvokeBaseFunction(sender, false);
        }
        private void InvokeBaseFunction(object sender, bool dialogResult)
        {
            Button button = sender as Button;
            // Walks up two template levels, from button to presenter to templating window.
            ContentPresenter containingPresenter = button.TemplatedParent as ContentPresenter;
            IWindow containingWindow = containingPresenter.TemplatedParent as IWindow;
            if (containingWindow != null)
            {
                containingWindow.CloseWindow(dialogResult);
            }
            else
            {
                // Reached when the presenter's templated parent is not an IWindow.
                throw new Exception("please implement the Calvirel.BrabeLor.IWindow interface");
            }
        }
    }
}
