/*
 * Boss spawner that drops a specific item for each broken body part. ImportMapInfo copies the boss
 * data's three part items into head, chest and tail slots, and DropBodyParts creates a drop for
 * the matching slot on the ground below the given position.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class BossSpawner : MonsterSpawner
    {
        ItemData                head_item;
        ItemData                chest_item;
        ItemData                tail_item;

        public override void DropBodyParts(BodyParts parts, Vector3 pos)
        {
            ItemData item   = null;

            switch (parts)
            {
            case BodyParts.Head:
                item        = head_item;
                break;

            case BodyParts.Chest:
                item        = chest_item;
                break;

            case BodyParts.Tail:
                item        = tail_item;
                break;
            }

            DropItem drop   = DropItem.CreateObject(Util.GetGroundContact(pos));
            drop.Init(item);
        }

        public override void ImportMapInfo<T>(T data)
        {
            SpawnBossData temp  = data as SpawnBossData;

            index               = temp.index;

            drop_items          = temp.drop_items.ToArray();

            // parts1, parts2 and parts3 map to head, chest and tail in that order, matching the
            // switch in DropBodyParts.
            head_item           = temp.parts1_item;
            chest_item          = temp.parts2_item;
            tail_item           = temp.parts3_item;

        }
    }
} // namespace Ire
