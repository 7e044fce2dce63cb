/*
 * Error-reporting contract: log or send exceptions, and stop reporting.
 */
using System;

namespace Common.Core.Services
{
    public interface IBugsense
    {
        void Stop();


        void Log(Exception e, string message, string userEmail);

        void Send(Exception e);
    }
}
