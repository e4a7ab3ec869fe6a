/*
 * Internal exception type that carries only a message, or a message together with an inner
 * exception.
 */
using System;

namespace Zennelix.Models
{
    class UnauthorizeException:Exception
    {
        public UnauthorizeException(string message) : base(message) { }
        public UnauthorizeException(string message, Exception inner) : base(message, inner) { }
    }
}
