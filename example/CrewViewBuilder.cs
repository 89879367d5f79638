/*
 * Builds, without prefabs, the object trees that a ship, its rooms and its crew views need, so
 * that each view starts with every child object it references already assigned. BuildShip makes
 * the root, BuildRoom hangs a room under it, and BuildCrew places each crew view beside its room
 * under the same ship. BuildCrew then links the view to the room and ship and creates its children
 * through Part and Child. Every object comes from Child, which creates a named GameObject with the
 * given components and parents it. Calls must run in this order, because a crew view reads its
 * ship from the room's parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PixelStarships.Example
{
    /// <summary>
    /// Builds the object trees the engine loads from the crew views' prefabs, which are not part of
    /// this code: a ship, its rooms and crew views with every object the views use.
    /// </summary>
    public static class CrewViewBuilder
    {
        /// <summary>
        /// The ship root carries a RectTransform, so the rooms and crew placed under it are laid
        /// out as UI rectangles.
        /// </summary>
        public static ShipEntity BuildShip(PSShip psShip)
        {
            var ship = new GameObject("Ship", typeof(RectTransform)).AddComponent<ShipEntity>();
            ship.PSShip = psShip;
            return ship;
        }

        public static RoomEntity BuildRoom(ShipEntity ship, float x, float width)
        {
            // Rooms are always 50 tall, and the caller sets their width and x. The wander code
            // picks its targets inside this rectangle, so the width sets how far crew may walk.
            GameObject room = Child(ship.gameObject, "Room", typeof(RectTransform));
            room.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 50f);
            room.transform.localPosition = new Vector3(x, 0f, 0f);
            return room.AddComponent<RoomEntity>();
        }

        /// <summary>
        /// A crew view standing in the room. Its Character is left to the caller.
        /// </summary>
        public static T BuildCrew<T>(RoomEntity room) where T : CharacterEntity
        {
            // The crew root is a sibling of the room under the ship, not a child of it. It is
            // named after the view type, carries a CanvasGroup and starts at the room's position.
            GameObject root = Child(room.transform.parent.gameObject, typeof(T).Name, typeof(RectTransform), typeof(CanvasGroup));
            root.transform.localPosition = room.transform.localPosition;
            T crew = root.AddComponent<T>();
            // The current room, the delegate room, the ship link and the room's character list are
            // all set together. Later removal or teleport code can then find the view in the room
            // it claims.
            crew.CurrentRoom = room;
            crew.delegateRoomEntity = room;
            crew.shipEntity = room.transform.parent.GetComponent<ShipEntity>();
            room.characters.Add(crew);

            crew.container = Child(root, "Container", typeof(RectTransform));
            // The order head, body, leg matters: the view addresses parts by index 0, 1 and 2, the
            // body's wield item holds weapons and the leg's active flag drives walking.
            crew.parts = new[] { Part(crew.container, "Head"), Part(crew.container, "Body"), Part(crew.container, "Leg") };
            // The bar text is a child of the bar frame, so hiding the frame through ShowHp also
            // hides the level text.
            crew.barFrame = Child(root, "BarFrame", typeof(RectTransform), typeof(Image), typeof(CanvasGroup));
            crew.bar = Child(crew.barFrame, "Bar", typeof(RectTransform), typeof(Image));
            crew.barText = Child(crew.barFrame, "BarText", typeof(RectTransform), typeof(Text));
            crew.levelUpIcon = Child(root, "LevelUpIcon", typeof(RectTransform), typeof(Image));
            crew.superPowerIcon = Child(root, "SuperPowerIcon", typeof(RectTransform), typeof(Image));
            crew.accessory = Child(root, "Accessory", typeof(RectTransform), typeof(Image), typeof(Button), typeof(CharacterAccessoryAnimator));
            crew.accessory.transform.localPosition = new Vector3(10f, 0f, 0f);
            crew.mergeImage = Child(root, "MergeImage", typeof(RectTransform), typeof(Image));
            crew.notification = Child(root, "Notification", typeof(RectTransform));
            crew.notificationIcon = Child(crew.notification, "NotificationIcon", typeof(RectTransform), typeof(Image));
            crew.notificationText = Child(crew.notification, "NotificationText", typeof(RectTransform), typeof(Text));
            crew.bubbleFrame = Child(root, "BubbleFrame", typeof(RectTransform), typeof(Image));
            crew.bubbleIcon = Child(crew.bubbleFrame, "BubbleIcon", typeof(RectTransform), typeof(Image));
            crew.petContainer = Child(root, "PetContainer", typeof(RectTransform));
            // When no resource has this name, the field is left null.
            crew.particlePrefab = Resources.Load("ParticleObject") as GameObject;
            // These objects start hidden and are shown only by the code that needs them, such as
            // the merge image for an unavailable character or the notification when a timer
            // starts.
            foreach (GameObject hidden in new[] { crew.levelUpIcon, crew.accessory, crew.mergeImage, crew.notification, crew.bubbleFrame })
            {
                hidden.SetActive(false);
            }

            // Only adventure views get the ground circle with its progress and text, the power
            // charge and the defend shield. The charge and the shield start hidden.
            if (crew is CharacterAdventureEntity adventure)
            {
                adventure.groundCircle = Child(root, "GroundCircle", typeof(RectTransform), typeof(Image));
                adventure.groundCircleProgress = Child(adventure.groundCircle, "GroundCircleProgress", typeof(RectTransform), typeof(Image));
                adventure.groundCircleText = Child(adventure.groundCircle, "GroundCircleText", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
                adventure.powerCharge = Child(root, "PowerCharge", typeof(RectTransform), typeof(Image));
                adventure.defendShield = Child(root, "DefendShield", typeof(RectTransform), typeof(Image));
                adventure.powerCharge.SetActive(false);
                adventure.defendShield.SetActive(false);
            }
            return crew;
        }

        /// <summary>
        /// A part is drawn over its border, which is its sibling so that a flip of the leg can
        /// turn both; the worn overlay and the weapon hang under the part.
        /// </summary>
        private static CharacterPartObject Part(GameObject container, string name)
        {
            // The border is created first, so it is the earlier sibling and is drawn below the
            // part.
            GameObject border = Child(container, name + "Border", typeof(RectTransform), typeof(Image));
            CharacterPartObject part = Child(container, name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(CanvasGroup))
                .AddComponent<CharacterPartObject>();
            part.border = border;
            // The sub part, sub border and wield item are children of the part, so they follow its
            // position and scale. They stay hidden until an item is worn.
            part.subPart = Child(part.gameObject, name + "SubPart", typeof(RectTransform), typeof(Image), typeof(Button));
            part.subBorder = Child(part.gameObject, name + "SubBorder", typeof(RectTransform), typeof(Image), typeof(CanvasGroup));
            part.wieldItem = Child(part.gameObject, name + "WieldItem", typeof(RectTransform), typeof(Image));
            part.subPart.SetActive(false);
            part.subBorder.SetActive(false);
            part.wieldItem.SetActive(false);
            return part;
        }

        /// <summary>
        /// The components are attached at creation and the object is parented at once. A null
        /// parent throws, because its transform is read.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.parent = parent.transform;
            return child;
        }
    }
}
