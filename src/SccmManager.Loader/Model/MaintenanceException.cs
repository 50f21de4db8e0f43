/*
 * Exception that carries only a message, with no inner exception or extra data.
 */
using System;

namespace SccmManager.Loader.Model
{
    public class MaintenanceException : Exception
    {
        public MaintenanceException(string message) : base(message)
        {

        }


    }
}
