/*
 * Stand-in for the rest of the Skype4COM type library (a COM server that a Skype desktop client
 * registered). Only the members that WSASkypeWnd calls are declared. No such server can be had here:
 * creating a Skype object fails as it does on a machine where the server is not registered, and
 * WSASkypeWnd then offers the download page.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SKYPE4COMLib
{
    public interface IUser
    {
        string Handle { get; }
    }

    public interface User : IUser
    {
    }

    public interface IUsers : IEnumerable
    {
    }

    public interface ICall
    {
    }

    public interface Call : ICall
    {
    }

    public interface IChat
    {
        void OpenWindow();
    }

    public interface SmsMessage
    {
        string Body { get; set; }
        void Send();
    }

    public class Skype
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public Skype()
        {
            throw new COMException("The Skype4COM server is not registered.", REGDB_E_CLASSNOTREG);
        }

        public IClient Client { get; }

        public IUsers Friends { get; }

        public Call PlaceCall(string target, string target2, string target3, string target4)
        {
            throw new COMException("The Skype4COM server is not registered.", REGDB_E_CLASSNOTREG);
        }

        public SmsMessage CreateSms(TSmsMessageType messageType, string targetNumbers)
        {
            throw new COMException("The Skype4COM server is not registered.", REGDB_E_CLASSNOTREG);
        }

        public IChat CreateChatWith(string username)
        {
            throw new COMException("The Skype4COM server is not registered.", REGDB_E_CLASSNOTREG);
        }
    }
}
