/*
 * Declares a shared static routed UI command field, with an empty constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiriVio;

namespace WSAUtilityUI
{
    public class WSUICommand
    {
        public WSUICommand()
        {
        }

        public static RoutedUICommand ConatctCopy;
    }
}
