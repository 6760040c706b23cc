// Stand-in for the framework's error handling (TrackIt.Framework.ErrorHandling), which is not available:
// error codes whose messages come from their DefaultErrorMessage attribute, and the exception that
// carries them.
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace TrackIt.Framework.ErrorHandling
{
    /// <summary>
    /// The message of the error code held by the static field it marks; {0}, {1}... take the
    /// exception's parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultErrorMessageAttribute : Attribute
    {
        public DefaultErrorMessageAttribute(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    [Serializable]
    public class ErrorCode
    {
        [DefaultErrorMessage("The component could not be initialized.")]
        public static readonly ErrorCode ComponentInitializationError = new ErrorCode("Framework.Component.001");

        private readonly string _code;

        protected ErrorCode(string code)
        {
            _code = code;
        }

        public string Code
        {
            get { return _code; }
        }

        /// <summary>
        /// The message on the static field of this code's class that holds the same code; null when
        /// there is none.
        /// </summary>
        public string DefaultErrorMessage
        {
            get
            {
                foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    ErrorCode errorCode = field.GetValue(null) as ErrorCode;
                    if (errorCode != null && errorCode._code == _code)
                    {
                        DefaultErrorMessageAttribute attribute = field.GetCustomAttribute<DefaultErrorMessageAttribute>();
                        return attribute == null ? null : attribute.Message;
                    }
                }

                return null;
            }
        }
    }

    /// <summary>
    /// Its message is the default message of its error code formatted with the parameters, or, without
    /// one, the message of the wrapped exception.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        private readonly ErrorCode _errorCode;

        public BaseException()
        {
        }

        public BaseException(ErrorCode code, params object[] parameters) : this(null, code, parameters)
        {
        }

        public BaseException(Exception wrappedException, ErrorCode code, params object[] parameters)
            : base(FormatMessage(wrappedException, code, parameters), wrappedException)
        {
            _errorCode = code;
        }

        public BaseException(Exception wrappedException) : this(wrappedException, null)
        {
        }

        protected BaseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _errorCode = (ErrorCode)info.GetValue("ErrorCode", typeof(ErrorCode));
        }

        public ErrorCode ErrorCode
        {
            get { return _errorCode; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", _errorCode);
        }

        private static string FormatMessage(Exception wrappedException, ErrorCode code, object[] parameters)
        {
            string message = code == null ? null : code.DefaultErrorMessage;
            if (message == null)
            {
                return wrappedException == null ? null : wrappedException.Message;
            }

            return string.Format(message, parameters);
        }
    }
}
