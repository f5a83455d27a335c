/*
 * Carries a single Purpose string, with no validation attributes attached.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;



namespace DALRETRO.Models
{
    public class FactorViewModel
    {
        public string Purpose { get; set; }
    }
}
