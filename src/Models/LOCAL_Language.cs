/*
 * Fixed set of language tags wrapped in a small class, so callers pick a language by property name
 * instead of typing the tag string.
 */
namespace Zennelix.Models
{
    public class LOCAL_Language
    {
        /// <summary>
        /// The constructor is private, so the static properties below are the only way to get an
        /// instance.
        /// </summary>
        private LOCAL_Language(string value) { Value = value; }

        public string Value{get; set;}

        /// <summary>
        /// Each access builds a new object, so two reads of IT are different references; compare
        /// Value rather than the objects themselves.
        /// </summary>
        public static LOCAL_Language IT => new LOCAL_Language("it");
        public static LOCAL_Language FR => new LOCAL_Language("fr");
        public static LOCAL_Language DE => new LOCAL_Language("de");
        public static LOCAL_Language UK => new LOCAL_Language("en-GB");
        public static LOCAL_Language US => new LOCAL_Language("en-US");
        public static LOCAL_Language ES => new LOCAL_Language("es");
        public static LOCAL_Language RU => new LOCAL_Language("ru");
        public static LOCAL_Language NL => new LOCAL_Language("nl");
        public static LOCAL_Language JP => new LOCAL_Language("ja");
        public static LOCAL_Language CN => new LOCAL_Language("zh-CN");
        public static LOCAL_Language PL => new LOCAL_Language("pl-PL");
        public static LOCAL_Language LT => new LOCAL_Language("lt");
        public static LOCAL_Language EO => new LOCAL_Language("eo");
    }


}
