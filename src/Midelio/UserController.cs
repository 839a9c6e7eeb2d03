/*
 * Singleton holding the local profile and the inventory, loading the inventory at Start.
 */
namespace Midelio
{
    public class UserController : Singleton<UserController>
    {
        public LocalUser UserInfo;
        public UserInventoryController Inventory;

        void Start()
        {
            Inventory.LoadUserInformation();
        }
    }
}
