/*
 * Forwards one request log entry, field for field, to MediaProtect.DAL.Logging.Add.
 */
using System;
using MediaProtect.DAL;

namespace MediaProtect.Library
{
    public class Logging
    {
        public static void Add(int mediaId, string path, bool isProtected, string userName, string userIP, DateTime logDateTime)
        {
            MediaProtect.DAL.Logging.Add(mediaId, path, isProtected, userName, userIP, logDateTime);
        }
    }
}
