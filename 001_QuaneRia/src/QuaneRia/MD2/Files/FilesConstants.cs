namespace QuaneRia.MD2.Files {
	class FilesConstants {
		public static string FilesPrefix  = "FILES_";
        /// <summary>
        /// Each name is the shared default with "FILES_" put in front, so file traffic uses names
        /// separate from other users of the defaults.
        /// </summary>
        public static string FilesSessionAcquisitionRequestServiceName = FilesPrefix + Constants.DefaultSessionAcquisitionRequestServiceName;
        public static string FilesSessionAcquisitionResponseServiceName = FilesPrefix + Constants.DefaultSessionAcquisitionResponseServiceName;
        public static string FilesSessionLeaveRequestServiceName = FilesPrefix + Constants.DefaultSessionLeaveRequestServiceName;
        public static string FilesSessionAcquisitionRequestSecurityName = FilesPrefix + Constants.DefaultSessionAcquisitionRequestSecurityName;
        public static string FilesSessionAcquisitionResponseSecurityName = FilesPrefix + Constants.DefaultSessionAcquisitionResponseSecurityName;
        public static string FilesSessionAcquisitionAckSecurityName = FilesPrefix + Constants.DefaultSessionAcquisitionAckSecurityName;
        public static string FilesSessionLeaveRequestSecurityName = FilesPrefix + Constants.DefaultSessionLeaveRequestSecurityName;	
	}
}
