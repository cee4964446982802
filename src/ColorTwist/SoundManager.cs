/*
 * Empty view class with no members of its own.
 */
using System;
using UnityEngine;
using TabTale;
using ColorTwist;
using Random = UnityEngine.Random;

namespace ColorTwist
{
    public class SoundManager : GameView
    {
    }
}
