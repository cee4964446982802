// Stand-in for the Sylania helper extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sylania
{
    public static class Extensions
    {
        /// <summary>
        /// Picks an item with a chance in proportion to its weight, from UnityEngine.Random, so a
        /// seed repeats the picks. An item of weight zero is never picked.
        /// </summary>
        public static T RandomElementByWeight<T>(this IEnumerable<T> items, Func<T, float> weight)
        {
            float pick = UnityEngine.Random.value * items.Sum(weight);
            T last = default(T);
            foreach (var item in items)
            {
                float itemWeight = weight(item);
                if (itemWeight <= 0)
                {
                    continue;
                }
                if (pick < itemWeight)
                {
                    return item;
                }
                pick -= itemWeight;
                last = item;
            }
            // Random.value can be 1, which is past every item.
            return last;
        }

        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayerRecursively(layer);
            }
        }
    }
}
