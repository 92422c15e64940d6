namespace QuaneRia.Utils {

    internal class Revision {
        /// <summary>
        /// Revision keyword expanded by version control; not read by the shown code.
        /// </summary>
        public static readonly string Value = "$Rev: 8359 $";
    }
}
