/*
 * BrirerexException is the domain exception that Guard throws with a message. Only the constructor
 * that takes a list fills Errors with individual error texts. Every other constructor leaves
 * Errors null, so readers must allow for that.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brirerex.Util.Domain.Exceptions
{
    public class BrirerexException : Exception
    {
        public IEnumerable<string> Errors { get; set; }

        public BrirerexException()
        {
        }

        public BrirerexException(string message) : base(message)
        {
        }

        public BrirerexException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public BrirerexException(string message, IEnumerable<string> errors) : base(message)
        {
            Errors = errors;
        }

        protected BrirerexException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }
    }
}
