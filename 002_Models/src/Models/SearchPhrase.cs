/*
 * Plain record of a search phrase, its webshop name and an optional search count.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class SearchPhrase
    {
        public string SearchPhraseText { get; set; }
        public string WebshopName { get; set; }
        public int? TimesSearched { get; set; }
    }
}
