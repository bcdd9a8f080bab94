// The garage's car list and skins: the character list (CarListComp, with its hidden CarItemComp
// template), the skin list (SkinListComp, with its hidden SkinItemComp template), the car info panel
// (InfoUIController, CharacterInforUI) with its unlock panel, and the garage car models
// Prefabs/CarsGarage/<carGaragePrefab>: blank models whose Mesh holds the body and wheels that the
// skin code paints. Templates are hidden objects outside the lists they fill. The links to the
// panels other parts make (the pre-match screen, the chip menu) are set in WireGarageMenus.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void WireCars(GarageSceneController garage)
        {
            foreach (ConfigCharacterRecord car in SGConfigManager.configCharacter.GetAllChars())
            {
                string model = car.carGaragePrefab;
                Host.RegisterPrefab("Prefabs/CarsGarage/" + model, () => GarageCarModel(model));
            }
            Transform root = garage.transform;

            // The car info panel: one of the top menu's panels (hidden until chosen there).
            InfoUIController info = Obj("InfoUI", root).AddComponent<InfoUIController>();
            info.gameObject.SetActive(false);
            info.objUnlockMenu = Obj("UnlockMenu", info.transform);
            info.objUnlockMenu.SetActive(false);
            info.slotIconChipBody = HiddenImages(info.transform, "SlotChipBody", 2);
            info.slotIconChipWeapon = HiddenImages(info.transform, "SlotChipWeapon", 2);
            info.slotIconChipSpecial = HiddenImages(info.transform, "SlotChipSpecial", 2);
            CharacterInforUI chips = Obj("CharacterInfor", info.transform).AddComponent<CharacterInforUI>();
            chips.BodyChipIcons = BlankSprites(4);
            chips.WeaponChipIcons = BlankSprites(4);
            chips.SpecialChipIcons = BlankSprites(4);
            chips.bodySlotInfor = HiddenImages(chips.transform, "SlotBody", 2);
            chips.weaponSlotInfor = HiddenImages(chips.transform, "SlotWeapon", 2);
            chips.specialSlotInfor = HiddenImages(chips.transform, "SlotSpecial", 2);
            GameObject chipTemplate = Obj("ChipUI", chips.transform);
            chipTemplate.SetActive(false);
            chips.chipUI = chipTemplate.AddComponent<ChipUI>();
            // The main garage's car/chip tabs are the info panel's tabs.
            MainGarageUI main = Obj("MainGarageUI", root).AddComponent<MainGarageUI>();
            garage.mainGarageUI = main.gameObject;
            main.ButtonCarInfo = info.ButtonCarInfo = Obj("ButtonCarInfo", main.transform).AddComponent<Toggle>();
            main.ButtonChipInfo = info.ButtonChipInfo = Obj("ButtonChipInfo", main.transform).AddComponent<Toggle>();

            // The skin list of the selected car: items are cloned from the template into the grid.
            SkinListComp skins = Obj("SkinList", root).AddComponent<SkinListComp>();
            skins.gameObject.SetActive(false);
            skins.content = Obj("Content", skins.transform);
            skins.content.AddComponent<GridLayoutGroup>();
            SkinItemComp skinItem = ListItemTemplate<SkinItemComp>("SkinItem", skins.transform);
            skinItem.refInfoUI = info;
            skins.SkinItemPrefab = skinItem.gameObject;

            // The character list: one item per car, cloned from the template into the content.
            GameObject list = garage.characterList = Obj("CharacterList", root);
            CarListComp cars = garage.carListComp = list.AddComponent<CarListComp>();
            cars.content = Obj("Content", list.transform);
            CarItemComp carItem = ListItemTemplate<CarItemComp>("CarItem", list.transform);
            carItem.skinList = skins;
            skins.CarItem = carItem;
            cars.carItemPrefab = carItem.gameObject;
            garage.modelGarage = Obj("ModelGarage", root);
        }

        /// <summary>A garage car model: Mesh/body and four wheels, each with a renderer the skin paints.</summary>
        static GameObject GarageCarModel(string name)
        {
            GameObject car = new GameObject(name);
            Transform mesh = Obj("Mesh", car.transform).transform;
            foreach (string part in new[] { "body", "Wheel_FL", "Wheel_FR", "Wheel_RL", "Wheel_RR" })
            {
                Obj(part, mesh).AddComponent<MeshRenderer>();
            }
            return car;
        }

        /// <summary>A hidden list item template: a button carrying the item component.</summary>
        static T ListItemTemplate<T>(string name, Transform parent) where T : Component
        {
            GameObject go = Obj(name, parent);
            go.SetActive(false);
            go.AddComponent<Button>();
            return go.AddComponent<T>();
        }

        static Image[] HiddenImages(Transform parent, string name, int count)
        {
            Image[] images = new Image[count];
            for (int i = 0; i < count; i++)
            {
                images[i] = Obj(name + i, parent).AddComponent<Image>();
                images[i].gameObject.SetActive(false);
            }
            return images;
        }

        static Sprite[] BlankSprites(int count)
        {
            Sprite[] sprites = new Sprite[count];
            for (int i = 0; i < count; i++) sprites[i] = new Sprite { name = "ChipIcon" + i };
            return sprites;
        }
    }
}
