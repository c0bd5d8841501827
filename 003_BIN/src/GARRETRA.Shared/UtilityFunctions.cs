namespace GARRETRA.Shared
{
    public static class UtilityFunctions
    {
        /// <summary>
        /// Whether name is a valid name of at most maxLength characters: a letter or underscore,
        /// then letters, digits or underscores.
        /// </summary>
        public static bool IsValidGARRETRAName(string name, int maxLength)
        {
            if (string.IsNullOrEmpty(name) || name.Length > maxLength)
            {
                return false;
            }
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool letter = (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_';
                if (!letter && (i == 0 || c < '0' || c > '9'))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
