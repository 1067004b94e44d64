using ValroBex.Core.MutiLanguage;

namespace ValroBex.BelviFen.NativeCommunication
{
    public class Communication
    {
        public Communication()
        {
        }

        /// <summary>
        /// The auth key used to authenticate and if secure communication is used, start the communication
        /// </summary>
        public string AuthentificationKey
        {
            get;
            protected set;
        }

		/// <summary>
		/// The language in use by the user
		/// </summary>
		public Language MotherLanguage
		{
			get;
			protected set;
		}

		/// <summary>
		/// The language the user wants to learn
		/// </summary>
		public Language TargetLanguage
		{
			get;
			protected set;
		}

		/// <summary>
		/// The database ID of the lesson that is required by the user
		/// </summary>
		public int LessonId
        {
            get;
            protected set;
		}
    }
}
