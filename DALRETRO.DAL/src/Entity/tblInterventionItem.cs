/*
 * Link row joining one intervention to one checklist item, by both id and object reference.
 */
namespace DALRETRO.DAL.Entity
{
    public class tblInterventionItem
    {
        public int InterventionItemId { get; set; }
        public int InterventionId { get; set; }
        public int CheckItemId { get; set; }
    
        public virtual tblIntervention tblIntervention { get; set; }
        public virtual tblCheckListItem tblCheckListItem { get; set; }
    }
}
