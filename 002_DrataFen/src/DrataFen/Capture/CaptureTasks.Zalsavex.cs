using System;
using System.Threading.Tasks;

namespace DrataFen.Capture
{
    public static partial class CaptureTasks
    {
        /// <summary>
        /// Creates the melding of the saved new-melding form (App.CallAddViewModel) with its
        /// captures, clears the form and shows the toast with the melding's link.
        /// </summary>
        public static Task SendNewZalsavexMelding()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds the captures of the saved add-to-existing form to the chosen melding and updates
        /// its status and log.
        /// </summary>
        public static Task AddToExistingZalsavexMelding()
        {
            throw new NotImplementedException();
        }
    }
}
