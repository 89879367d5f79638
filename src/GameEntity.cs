/*
 * Unity component holding an entity type and, unless overridden, Unity's instance id as Id.
 */
using UnityEngine;

namespace PixelStarships
{
    public class GameEntity : MonoBehaviour
    {
        public GameEntityType gameEntityType;

        public virtual int Id => GetInstanceID();
    }
}
