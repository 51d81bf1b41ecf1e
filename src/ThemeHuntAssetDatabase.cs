    /*
     * A ScriptableObject asset holding three messages chosen by theme hunt item count.
     */
    using UnityEngine;
    public class ThemeHuntAssetDatabase : ScriptableObject
    {
        public string NoItemsAvailableText; 
        public string OneItemAvailableText;
        public string ManyItemsAvailableText;


        /// <summary>
        /// Returns the texts in fixed order: none, one, many.
        /// </summary>
        public string[] GetAllTexts()
        {
            return new string[]{NoItemsAvailableText, OneItemAvailableText, ManyItemsAvailableText };
        }
    }
