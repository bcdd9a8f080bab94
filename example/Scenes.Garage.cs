// The garage scene's table. GarageSceneController holds the garage's panels as serialized fields;
// each job's panel is wired by hand in its own part (Scenes.Garage.<Part>.cs), the rest gets blanks.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildGarage()
        {
            Obj("EventSystem").AddComponent<EventSystem>();
            GameObject garage = Obj("GarageUI");
            GarageSceneController controller = garage.AddComponent<GarageSceneController>();
            garage.AddComponent<InvitationController>();
            garage.AddComponent<BuddyController>();
            WireCars(controller);
            WireChips(controller);
            WireSkills(controller);
            WireShop(controller);
            WireRooms(controller);
            // The menus link the panels that the parts above made.
            WireGarageMenus(controller);
        }

        static partial void WireGarageMenus(GarageSceneController garage);
        static partial void WireCars(GarageSceneController garage);
        static partial void WireChips(GarageSceneController garage);
        static partial void WireSkills(GarageSceneController garage);
        static partial void WireShop(GarageSceneController garage);
        static partial void WireRooms(GarageSceneController garage);
    }
}
