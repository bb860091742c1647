/*
 * Maps numeric status codes to reason text through one shared table keyed by the code's decimal
 * string. The static constructor fills the table once, before any member is first used, with each
 * code exposed by the Code properties. RegisterStatus and UnregisterStatus then change that same
 * table for the whole process, and StatusMessage reads it. The codes and texts follow the HTTP/1.1
 * status list.
 */
using System;
using System.Collections.Specialized;


namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdStatus
	{
		/// <summary>
		/// Each entry goes through RegisterStatus, which throws on a repeated key, so giving two
		/// Code properties the same value here would make the type fail to initialize and every
		/// later use of it throw TypeInitializationException.
		/// </summary>
		static XrtdStatus()
		{
			_table = new StringDictionary();
			RegisterStatus(CodeContinue, "Continue");
			RegisterStatus(CodeProtocolSwitch, "Switching Protocols");
			RegisterStatus(CodeOk, "OK");
			RegisterStatus(CodeCreated, "Created");
			RegisterStatus(CodeAccepted, "Accepted");
			RegisterStatus(CodeNonAuthInformation, "Non-Authoritative Information");
			RegisterStatus(CodeNoContent, "No Content");
			RegisterStatus(CodeResetContent, "Reset Content");
			RegisterStatus(CodePartialContent, "Partial Content");
			RegisterStatus(CodeMultipleChoices, "Multiple Choices");
			RegisterStatus(CodeMoved, "Moved Permanently");
			RegisterStatus(CodeFound, "Found");
			RegisterStatus(CodeSeeOther, "See Other");
			RegisterStatus(CodeNotModified, "Not Modified");
			RegisterStatus(CodeUseProxy, "Use Proxy");
			RegisterStatus(CodeTempRedirect, "Temporary Redirect");
			RegisterStatus(CodeBadRequest, "Bad Request");
			RegisterStatus(CodeUnauthorized, "Unauthorized");
			RegisterStatus(CodePaymentRequired, "Payment Required");
			RegisterStatus(CodeForbidden, "Forbidden");
			RegisterStatus(CodeNotFound, "Not Found");
			RegisterStatus(CodeMethodNotAllowed, "Method Not Allowed");
			RegisterStatus(CodeNotAcceptable, "Not Acceptable");
			RegisterStatus(CodeProxyAuthRequired, "Proxy Authentication Required");
			RegisterStatus(CodeRequestTimeout, "Request Time-out");
			RegisterStatus(CodeConflict, "Conflict");
			RegisterStatus(CodeGone, "Gone");
			RegisterStatus(CodeLengthRequired, "Length Required");
			RegisterStatus(CodePreconditionFailed, "Precondtion Failed");
			RegisterStatus(CodeBadRequestEntity, "Request Entity Too Large");
			RegisterStatus(CodeBadRequestUri, "Request-URI Too Large");
			RegisterStatus(CodeUnsupportedMedia, "Unsupported Media Type");
			RegisterStatus(CodeBadRequestRange, "Requested range not satisfiable");
			RegisterStatus(CodeExpectationFailed, "Expectation Failed");
			RegisterStatus(CodeInternalServerError, "Internal Server Error");
			RegisterStatus(CodeNotImplemented, "Not Implemented");
			RegisterStatus(CodeBadGateway, "Bad Gateway");
			RegisterStatus(CodeServiceUnavailable, "Service Unavailable");
			RegisterStatus(CodeGatewayTimeout, "Gateway Time-out");
			RegisterStatus(CodeBadVersion, "Version not supported");
		}

		/// <summary>
		/// The key is status.ToString(), so 404 is stored as "404". StringDictionary.Add throws
		/// ArgumentException if the code is already present, so changing the text of a code needs
		/// UnregisterStatus first and then a new registration.
		/// </summary>
		public static void RegisterStatus(int status, string message)
		{
			
			_table.Add(status.ToString(), message);
		}
		

		/// <summary>
		/// Removing a code that is not in the table does nothing; afterwards StatusMessage returns
		/// the unknown text for that code.
		/// </summary>
		public static void UnregisterStatus(int status)
		{
			_table.Remove(status.ToString());
		}

		

		/// <summary>
		/// Looks up the decimal string of the code; a missing key gives null from the
		/// StringDictionary indexer, which becomes "Unknown Error". For example 404 yields "Not
		/// Found", while 418, never registered, yields "Unknown Error". A code registered with a
		/// null message also yields "Unknown Error".
		/// </summary>
		public static string StatusMessage(int status)
		{
			string message = _table[status.ToString()];
		
		if (message == null)
		{
			return "Unknown Error";
		}

		return message;
		
		}

		/// <summary>
		/// These are read-only properties, not const fields, so they cannot be used as case labels
		/// in a switch or as attribute arguments; comparisons against them need if statements.
		/// </summary>
		public static int CodeContinue {get{return 100;}}
        public static int CodeProtocolSwitch {get{return 101;}}
		public static int CodeOk {get{return 200;}}
        public static int CodeCreated {get{return 201;}}
        public static int CodeAccepted {get{return 202;}}
        public static int CodeNonAuthInformation {get{return 203;}}
        public static int CodeNoContent {get{return 204;}}
        public static int CodeResetContent {get{return 205;}}
        public static int CodePartialContent {get{return 206;}}
		public static int CodeMultipleChoices {get{return 300;}}
        public static int CodeMoved {get{return 301;}}
        public static int CodeFound {get{return 302;}}
        public static int CodeSeeOther {get{return 303;}}
        public static int CodeNotModified {get{return 304;}}
        public static int CodeUseProxy {get{return 305;}}
        /// <summary>
        /// No property exists for 306, so StatusMessage(306) returns "Unknown Error" unless that
        /// code is registered later.
        /// </summary>
        public static int CodeTempRedirect {get{return 307;}}
		public static int CodeBadRequest {get{return 400;}}
        public static int CodeUnauthorized {get{return 401;}}
        public static int CodePaymentRequired {get{return 402;}}
        public static int CodeForbidden {get{return 403;}}
        public static int CodeNotFound {get{return 404;}}
        public static int CodeMethodNotAllowed {get{return 405;}}
        public static int CodeNotAcceptable {get{return 406;}}
        public static int CodeProxyAuthRequired {get{return 407;}}
        public static int CodeRequestTimeout {get{return 408;}}
        public static int CodeConflict {get{return 409;}}
        public static int CodeGone {get{return 410;}}
        public static int CodeLengthRequired {get{return 411;}}
        public static int CodePreconditionFailed {get{return 412;}}
        public static int CodeBadRequestEntity {get{return 413;}}
        public static int CodeBadRequestUri {get{return 414;}}
        public static int CodeUnsupportedMedia {get{return 415;}}
        public static int CodeBadRequestRange {get{return 416;}}
        public static int CodeExpectationFailed {get{return 417;}}
		public static int CodeInternalServerError {get{return 500;}}
        public static int CodeNotImplemented {get{return 501;}}
        public static int CodeBadGateway {get{return 502;}}
        public static int CodeServiceUnavailable {get{return 503;}}
        public static int CodeGatewayTimeout {get{return 504;}}
        public static int CodeBadVersion {get{return 505;}}
	
		/// <summary>
		/// Assigned only in the static constructor, so it is never null when any other member runs.
		/// </summary>
		private static StringDictionary _table;
	}
}
