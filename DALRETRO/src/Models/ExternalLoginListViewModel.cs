/*
 * Holds a single ReturnUrl string for the external-login list view.
 */
using System.ComponentModel.DataAnnotations;

namespace DALRETRO.Models
{
    public class ExternalLoginListViewModel
    {
        public string ReturnUrl { get; set; }
    }
}
