/*
 * Declares operation codes Launch 0, OpenInterface 1 and Scan 2, and outcome codes running from
 * Success through the kinds of exception.
 */
using Piwik.Tracker;
using System.CodeDom.Compiler;
using System.Drawing.Imaging;
using System.Net;
using System.Windows;

namespace WCExpress
{
    //Launch 0
    //OpenInterface 1
    //Scan 2
    enum Express_OP
    {
        Launch,
        OpenInterface,
        Scan
    }

    enum TrackerExcptionType
    {
        Success,
        ArgumentExcption,
        SSLException,
        WebException,
        SocketException,
        OtherException
    }
}
