/*
 * Exception the TeamsClient constructor throws when the given ClientApplication is not marked
 * authenticated; its fixed message is passed to the base constructor.
 */
using System;

namespace Solvivia.SiliconCore.TeamsIntegration
{
    [Serializable]
    internal class NotAuthenticatedException : Exception
    {
        private const string Message = "Cannot create TeamsClient if the ClientApplication is not authenticated. Please ensure the ClientApplication is Authenticated succesfully.";

        public NotAuthenticatedException() : base(Message)
        {
        }
    }
}
