/*
 * Records a relation of the given RelationType from User to RelatedTo.
 */
namespace Soltanix.Mobile.Core.Models
{
    public class UserRelation : PersistentModel
    {
        public UserRelation()
        {

        }
        
        public User User { get; set; }
        
        public User RelatedTo { get; set; }
        
        public string RelationType { get; set; }
    }
}
