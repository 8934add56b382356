/*
 * Exception the Teams client throws in place of failed Graph calls or uploads, always with one
 * fixed message asking the user to check the connection and reconnect.
 */
using System;
using System.Net.NetworkInformation;

namespace Solvivia.SiliconCore.TeamsIntegration
{
    [Serializable]
    public class NoInternetException : Exception
    {
        public NoInternetException() : base(GenerateErrorMessage())
        {
        }

        private static string GenerateErrorMessage()
        {
            return "Could not connect to teams. Your internet status may have changed. Please check your internet and reconnect to teams!";
        }
    }
}
