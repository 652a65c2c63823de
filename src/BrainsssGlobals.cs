/*
 * Holds game-wide static state and rules. The current level, game state, rage flag and last
 * scoring result live in private statics behind plain properties, while casual mode, language and
 * the chosen hero are read and written through BrainsssUserStats. The phase and comic lock arrays
 * start as ten locked entries; UpdatePhaseLocks and UpdateComicLocks rebuild them from
 * PhaseDef.s_phaseDefs, and the GetUnlocked methods compare the new array with the old one to find
 * a newly opened entry. DoLevelScoring reads CurrentLevel and the live entity manager when a level
 * ends, fills UserLevelScoreStatus, and stores records, stars, currency and achievements unless
 * told to skip saving. Store identifiers, URLs and the user agent are fixed strings built here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;


/// <summary>
/// Static, so every field below is shared by the whole process and outlives scene loads; only the
/// setters and the Update and Do methods change it.
/// </summary>
public static class BrainsssGlobals
{
    /// <summary>
    /// Fixed table of 2D offsets whose first entry is the origin. It is public and mutable, and no
    /// member of this class reads it, so callers index it directly and must keep the index below
    /// its length.
    /// </summary>
    public static UnityEngine.Vector2[] m_bakedSettlePoints = new UnityEngine.Vector2[]
    {new Vector2(0, 0), new Vector2(-0.65f, 0.95f), new Vector2(1.22f, 0.36f),
            new Vector2(-1.22f, -0.67f), new Vector2(-0.55f, -1.54f), 
            new Vector2(0.1f, 1.67f), new Vector2(1.59f, -0.58f), 
            new Vector2(0.55f, -1.72f), new Vector2(-1.75f, 0.82f), 
            new Vector2(-2.19f, -0.44f), new Vector2(-1.32f, 1.89f), 
            new Vector2(1.84f, 1.49f), new Vector2(1.75f, -1.61f), 
            new Vector2(2.32f, 0.52f), new Vector2(-0.28f, 2.6f), 
            new Vector2(1.33f, 2.36f), new Vector2(-2.17f, -1.67f), 
            new Vector2(-0.79f, -2.69f), new Vector2(1.06f, -2.65f), 
            new Vector2(-2.4f, 1.99f), new Vector2(-3.12f, 0.26f), 
            new Vector2(3.15f, -0.1f), new Vector2(2.84f, 1.39f), 
            new Vector2(-1.13f, 3.15f), new Vector2(2.63f, -2.11f), 
            new Vector2(3.2f, -1.1f), new Vector2(0.9f, 3.36f), 
            new Vector2(-1.64f, -3.24f), new Vector2(0.61f, -3.6f), 
            new Vector2(1.98f, -3.09f), new Vector2(-0.18f, 3.71f), 
            new Vector2(-3.58f, -1.07f), new Vector2(-2.16f, 3.09f), 
            new Vector2(2.01f, 3.31f), new Vector2(3.83f, 0.77f), 
            new Vector2(-3.35f, -2.11f), new Vector2(-2.67f, -3.17f), 
            new Vector2(3.23f, 2.62f), new Vector2(-4.17f, 0.08f), 
            new Vector2(-3.97f, 1.56f), new Vector2(3.88f, 1.78f), 
            new Vector2(-1.18f, -4.14f), new Vector2(3.6f, -2.43f), 
            new Vector2(-3.42f, 2.68f), new Vector2(1.75f, -4.16f), 
            new Vector2(4.59f, 0.08f), new Vector2(-0.08f, -4.6f), 
            new Vector2(-2.28f, 4.15f), new Vector2(4.66f, -0.92f), 
            new Vector2(3.33f, -3.42f), new Vector2(-0.28f, 4.78f), 
            new Vector2(-1.4f, 4.63f), new Vector2(4.45f, -1.9f), 
            new Vector2(1.28f, 4.78f), new Vector2(-3.64f, -3.39f), 
            new Vector2(-3.3f, 3.73f), new Vector2(4.85f, 1.1f), 
            new Vector2(-4.97f, 1.04f), new Vector2(-2.13f, -4.67f), 
            new Vector2(2.86f, -4.34f), new Vector2(-4.56f, 2.74f), 
            new Vector2(2.9f, 4.51f), new Vector2(4.82f, 2.41f), 
            new Vector2(0.58f, -5.42f), new Vector2(-5.36f, -1.03f), 
            new Vector2(-5.48f, 0.11f), new Vector2(-5.12f, -2.03f), 
            new Vector2(1.58f, -5.36f), new Vector2(4.49f, -3.32f), 
            new Vector2(5.58f, -0.45f), new Vector2(-4.62f, -3.16f), 
            new Vector2(-3.51f, -4.39f), new Vector2(-1.51f, -5.48f), 
            new Vector2(5.71f, 0.55f), new Vector2(4.28f, 3.82f), 
            new Vector2(-0.15f, 5.86f), new Vector2(5.52f, -2.04f), 
            new Vector2(-2.19f, 5.51f), new Vector2(5.69f, 1.71f), 
            new Vector2(2.48f, 5.43f), new Vector2(-3.84f, 4.66f), 
            new Vector2(-0.23f, -6.09f), new Vector2(1.55f, 5.92f), 
            new Vector2(-5.84f, 2.13f), new Vector2(-4.65f, -4.22f), 
            new Vector2(4.12f, 4.86f), new Vector2(-1.13f, 6.32f), 
            new Vector2(5.6f, -3.15f), new Vector2(-2.95f, -5.77f), 
            new Vector2(-3.25f, 5.62f), new Vector2(-5.11f, 4.03f), 
            new Vector2(-6.35f, -1.56f), new Vector2(0.73f, 6.5f), 
            new Vector2(1.4f, -6.41f), new Vector2(3.62f, -5.49f), 
            new Vector2(5.68f, 3.33f), new Vector2(-6.63f, -0.53f), 
            new Vector2(3.53f, 5.67f), new Vector2(4.7f, -4.75f), 
            new Vector2(-5.88f, 3.25f), new Vector2(-1.57f, -6.58f), 
            new Vector2(6.76f, 0.42f), new Vector2(6.3f, 2.52f), 
            new Vector2(2.65f, -6.25f), new Vector2(6.71f, 1.42f), 
            new Vector2(-6.9f, 0.44f), new Vector2(-6.76f, 1.46f), 
            new Vector2(-2.52f, 6.48f), new Vector2(6.94f, -0.94f), 
            new Vector2(-6.32f, -3.1f), new Vector2(0.08f, -7.1f), 
            new Vector2(6.91f, -1.97f), new Vector2(5.13f, 5.04f), 
            new Vector2(-4.26f, -5.83f), new Vector2(-5.15f, 5.1f), 
            new Vector2(-5.11f, -5.16f), new Vector2(-5.81f, -4.39f), 
            new Vector2(2.6f, 6.86f), new Vector2(6.17f, -4f), 
            new Vector2(0.27f, 7.41f), new Vector2(-6.85f, 2.84f), 
            new Vector2(-0.95f, 7.41f), new Vector2(-0.9f, -7.41f), 
            new Vector2(4.59f, -5.91f), new Vector2(4.52f, 5.97f), 
            new Vector2(1.64f, 7.33f), new Vector2(-6.04f, 4.5f), 
            new Vector2(-2.78f, -7.03f), new Vector2(3.8f, -6.56f), 
            new Vector2(-4.4f, 6.26f), new Vector2(5.83f, -4.96f), 
            new Vector2(1.04f, -7.6f), new Vector2(-7.63f, -0.86f), 
            new Vector2(6.69f, 3.88f), new Vector2(-7.39f, -2.42f), 
            new Vector2(7.8f, -0.31f), new Vector2(-2.31f, 7.46f), 
            new Vector2(2.06f, -7.54f), new Vector2(-1.92f, -7.61f), 
            new Vector2(-7.82f, 0.92f), new Vector2(-3.27f, 7.16f), 
            new Vector2(7.38f, 2.84f), new Vector2(7.84f, -1.59f), 
            new Vector2(4.1f, 6.93f), new Vector2(7.91f, 1.63f), 
            new Vector2(7.24f, -3.67f), new Vector2(-7.09f, 4.01f), 
            new Vector2(6.51f, 5.01f), new Vector2(-5.11f, -6.44f), 
            new Vector2(-7.27f, -3.88f), new Vector2(5.83f, 5.83f), 
            new Vector2(-0.16f, -8.25f), new Vector2(8.24f, 0.69f), 
            new Vector2(-0.21f, 8.29f), new Vector2(-5.93f, -5.83f), 
            new Vector2(-7.88f, 2.88f), new Vector2(2.49f, 8.02f), 
            new Vector2(-6.2f, 5.73f), new Vector2(-1.23f, 8.39f), 
            new Vector2(-1.21f, -8.41f), new Vector2(-8.3f, 1.86f), 
            new Vector2(1.37f, 8.42f), new Vector2(3.77f, -7.68f), 
            new Vector2(-4.47f, 7.31f), new Vector2(-4.02f, -7.6f), 
            new Vector2(-5.34f, 6.75f), new Vector2(4.69f, -7.22f), 
            new Vector2(8.6f, -0.93f), new Vector2(7.69f, 4.01f), 
            new Vector2(-8.67f, -0.2f), new Vector2(6.06f, -6.25f), 
            new Vector2(2.65f, -8.36f), new Vector2(-8.14f, -3.27f), 
            new Vector2(-7.1f, -5.16f), new Vector2(-8.74f, -1.2f), 
            new Vector2(8.44f, 2.59f), new Vector2(3.57f, 8.08f), 
            new Vector2(-2.39f, 8.52f), new Vector2(1.32f, -8.77f), 
            new Vector2(5.55f, 6.93f), new Vector2(-8.66f, -2.2f), 
            new Vector2(8.58f, -2.62f), new Vector2(-8.93f, 1f), 
            new Vector2(7.15f, -5.45f), new Vector2(-5.05f, -7.46f), 
            new Vector2(-7.29f, 5.34f), new Vector2(8.91f, 1.65f), 
            new Vector2(4.58f, 7.82f), new Vector2(-4f, 8.22f), 
            new Vector2(8.05f, -4.39f), new Vector2(6.69f, 6.35f), 
            new Vector2(0.13f, 9.24f), new Vector2(-2.16f, -8.99f), 
            new Vector2(9.26f, 0.62f), new Vector2(-8.23f, -4.36f), 
            new Vector2(-0.23f, -9.44f), new Vector2(-8.68f, 3.78f), 
            new Vector2(-3.28f, -8.88f), new Vector2(7.56f, 5.71f), 
            new Vector2(8.77f, 3.63f), new Vector2(3.59f, -8.81f), 
            new Vector2(5.92f, -7.47f), new Vector2(-5.22f, 7.99f), 
            new Vector2(8.24f, 4.91f), new Vector2(-9.39f, 2.27f), 
            new Vector2(-7.34f, -6.32f), new Vector2(0.75f, -9.66f), 
            new Vector2(-9.7f, 0.16f), new Vector2(2.6f, 9.36f), 
            new Vector2(-6.63f, -7.13f), new Vector2(-9.72f, -0.86f), 
            new Vector2(9.01f, -3.76f), new Vector2(-1.86f, 9.59f), 
            new Vector2(-6.35f, 7.44f), new Vector2(-9.07f, -3.75f), 
            new Vector2(-8.56f, 4.83f), new Vector2(9.73f, -1.54f), 
            new Vector2(-1.42f, -9.77f), new Vector2(1.41f, 9.79f), 
            new Vector2(6.15f, 7.74f), new Vector2(-7.39f, 6.57f), 
            new Vector2(-8.34f, -5.41f), new Vector2(-9.65f, -2.41f), 
            new Vector2(5.38f, -8.36f), new Vector2(-5.87f, -8.03f), 
            new Vector2(-0.93f, 9.96f), new Vector2(5.41f, 8.43f), 
            new Vector2(-9.96f, 1.21f), new Vector2(9.92f, 1.75f), 
            new Vector2(9.68f, -2.91f), new Vector2(10.16f, -0.46f), 
            new Vector2(8.08f, -6.18f), new Vector2(-4.82f, 8.95f), 
            new Vector2(9.79f, 2.79f), new Vector2(-5.13f, -8.79f), 
            new Vector2(-8.28f, 6.03f), new Vector2(7.41f, -7.14f), 
            new Vector2(-3.68f, 9.65f), new Vector2(3.59f, 9.73f), 
            new Vector2(2.55f, -10.06f), new Vector2(4.79f, 9.28f), 
            new Vector2(-3.26f, -9.94f), new Vector2(-6.05f, 8.58f), 
            new Vector2(3.74f, -9.83f), new Vector2(9.76f, 3.93f), 
            new Vector2(9.22f, 5.11f), new Vector2(4.74f, -9.44f), 
            new Vector2(-0.42f, -10.56f), new Vector2(8.75f, 6f), 
            new Vector2(-6.9f, -8.1f), new Vector2(10.64f, 0.48f), 
            new Vector2(-9.71f, 4.44f), new Vector2(6.97f, -8.12f), 
            new Vector2(9.18f, -5.51f), new Vector2(-10.56f, -1.79f), 
            new Vector2(7.1f, 8.07f), new Vector2(0.3f, 10.77f), 
            new Vector2(9.82f, -4.44f), new Vector2(-1.97f, 10.6f), 
            new Vector2(-7.71f, 7.58f), new Vector2(-9.27f, 5.57f), 
            new Vector2(-2.37f, -10.63f), new Vector2(-4.54f, -9.9f), 
            new Vector2(-10.75f, 1.98f), new Vector2(-10.93f, 0.52f), 
            new Vector2(-9.02f, -6.21f), new Vector2(-9.61f, -5.27f), 
            new Vector2(8.06f, 7.46f), new Vector2(-1.38f, -10.9f), 
            new Vector2(-10.49f, -3.43f), new Vector2(-11.03f, -0.62f), 
            new Vector2(-10.45f, 3.58f), new Vector2(-4.62f, 10.04f), 
            new Vector2(10.48f, -3.53f), new Vector2(-7.06f, 8.54f), 
            new Vector2(-6.5f, -9.07f), new Vector2(-8.52f, -7.2f), 
            new Vector2(0.48f, -11.14f), new Vector2(3.17f, 10.7f), 
            new Vector2(8.66f, -7.06f), new Vector2(11.06f, -1.61f), 
            new Vector2(11.21f, -0.37f), new Vector2(-3.15f, 10.82f), 
            new Vector2(11.19f, 1.37f), new Vector2(-7.94f, -8.02f), 
            new Vector2(-10.34f, -4.56f), new Vector2(1.61f, -11.25f), 
            new Vector2(6.44f, -9.36f), new Vector2(10.23f, 4.97f), 
            new Vector2(11.06f, -2.66f), new Vector2(-0.64f, 11.38f), 
            new Vector2(6.2f, 9.57f), new Vector2(4.55f, -10.48f), 
            new Vector2(-9.36f, 6.57f), new Vector2(8.15f, -8.09f), 
            new Vector2(-3.6f, -10.91f), new Vector2(4.19f, 10.71f), 
            new Vector2(-11.26f, -2.56f), new Vector2(2.2f, 11.34f), 
            new Vector2(1.09f, 11.51f), new Vector2(5.34f, 10.29f), 
            new Vector2(2.88f, -11.23f), new Vector2(-8.76f, 7.61f), 
            new Vector2(-5.66f, 10.16f), new Vector2(-10.66f, 4.78f), 
            new Vector2(5.83f, -10.17f), new Vector2(11.45f, 2.54f), 
            new Vector2(7.92f, 8.67f), new Vector2(-0.36f, -11.75f), 
            new Vector2(-1.89f, 11.61f), new Vector2(-10.29f, 5.73f), 
            new Vector2(9.12f, 7.46f), new Vector2(-6.77f, 9.65f), 
            new Vector2(10.72f, -4.91f), new Vector2(7.7f, -9.09f), 
            new Vector2(-11.92f, 0.8f), new Vector2(3.88f, -11.32f), 
            new Vector2(-1.46f, -11.9f), new Vector2(-11.66f, 2.9f), 
            new Vector2(-9.82f, -6.94f), new Vector2(11.42f, 3.79f), 
            new Vector2(-5.73f, -10.58f), new Vector2(-11.47f, -3.74f), 
            new Vector2(-4.71f, -11.11f), new Vector2(-2.82f, -11.78f), 
            new Vector2(9.78f, -7.15f), new Vector2(11.48f, -3.94f), 
            new Vector2(10.45f, 6.18f), new Vector2(-8.21f, -8.98f), 
            new Vector2(12.15f, -0.71f), new Vector2(3.36f, 11.71f), 
            new Vector2(12.06f, -1.81f), new Vector2(-6.93f, -10.04f), 
            new Vector2(-4.44f, 11.42f), new Vector2(-12.1f, -2.01f), 
            new Vector2(-10.84f, -5.88f), new Vector2(-12.33f, -0.68f), 
            new Vector2(7.79f, 9.66f), new Vector2(5.08f, -11.34f), 
            new Vector2(0.54f, -12.42f), new Vector2(10.91f, -6.01f), 
            new Vector2(9.46f, -8.11f), new Vector2(0.54f, 12.47f), 
            new Vector2(-9.29f, -8.34f), new Vector2(-5.58f, 11.17f), 
            new Vector2(1.58f, -12.39f), new Vector2(2.58f, -12.23f), 
            new Vector2(-8.81f, 8.87f), new Vector2(-2.84f, 12.2f), 
            new Vector2(12.53f, 0.27f), new Vector2(4.79f, 11.6f), 
            new Vector2(6.78f, 10.6f), new Vector2(8.93f, 8.87f), 
            new Vector2(5.9f, 11.11f), new Vector2(-1.22f, 12.54f), 
            new Vector2(10.15f, 7.54f), new Vector2(-4.07f, -11.97f), 
            new Vector2(2.29f, 12.44f), new Vector2(-12.55f, 1.74f), 
            new Vector2(12.6f, 1.85f), new Vector2(12.39f, 2.94f), 
            new Vector2(-8.19f, 9.78f), new Vector2(-10.93f, 6.63f), 
            new Vector2(11.62f, 5.39f), new Vector2(11.77f, -5.07f), 
            new Vector2(-12.24f, 3.85f), new Vector2(-12.47f, -3.01f), 
            new Vector2(-11.79f, -5.13f), new Vector2(3.67f, -12.33f), 
            new Vector2(6.62f, -11.06f), new Vector2(-3.94f, 12.28f), 
            new Vector2(-7.25f, 10.72f), new Vector2(-11.56f, 5.83f), 
            new Vector2(12.49f, -3.42f), new Vector2(8.9f, -9.44f), 
            new Vector2(-10.3f, 7.89f), new Vector2(-12.68f, 2.83f), 
            new Vector2(-0.32f, 13f), new Vector2(-0.32f, -13.01f), 
            new Vector2(-12.07f, 4.95f), new Vector2(-1.49f, -12.96f), 
            new Vector2(1.42f, 12.99f), new Vector2(7.8f, -10.55f), 
            new Vector2(11.4f, 6.5f), new Vector2(-13.14f, -0.07f), 
            new Vector2(-8.46f, -10.12f), new Vector2(-5.64f, -11.98f), 
            new Vector2(3.89f, 12.67f), new Vector2(-10.78f, -7.74f), 
            new Vector2(-3.02f, -12.94f), new Vector2(13.13f, -2.12f), 
            new Vector2(-13.19f, -1.79f), new Vector2(-6.59f, -11.59f), 
            new Vector2(7.87f, 10.78f), new Vector2(13.32f, 1.07f), 
            new Vector2(5.69f, 12.11f), new Vector2(-11.9f, -6.2f), 
            new Vector2(12.68f, -4.45f), new Vector2(-10.25f, -8.7f), 
            new Vector2(9.02f, 9.99f), new Vector2(-9.37f, -9.67f), 
            new Vector2(5.32f, -12.38f), new Vector2(11.25f, -7.46f), 
            new Vector2(-9.87f, 9.22f), new Vector2(-3.26f, 13.12f), 
            new Vector2(-5.59f, 12.32f), new Vector2(11.15f, 7.66f), 
            new Vector2(6.67f, 11.77f), new Vector2(-13.49f, 1.17f), 
            new Vector2(-12.72f, -4.71f), new Vector2(10.05f, 9.19f), 
            new Vector2(13.6f, -0.69f), new Vector2(2.92f, 13.32f), 
            new Vector2(-1.98f, 13.5f), new Vector2(-4.42f, -13.01f), 
            new Vector2(3.38f, -13.33f), new Vector2(-13.46f, -2.8f), 
            new Vector2(6.35f, -12.2f), new Vector2(-11.71f, -7.29f), 
            new Vector2(-12.01f, 6.83f), new Vector2(12.64f, 5.68f), 
            new Vector2(-13.7f, 2.16f), new Vector2(-8.29f, -11.12f), 
            new Vector2(9.1f, -10.49f), new Vector2(13.49f, 3.31f), 
            new Vector2(-11.49f, 7.81f), new Vector2(-0.95f, -13.86f), 
            new Vector2(13.13f, 4.62f), new Vector2(9.9f, -9.79f), 
            new Vector2(12.73f, -5.66f), new Vector2(13.78f, 2.14f), 
            new Vector2(7.47f, -11.79f), new Vector2(-10.93f, 8.68f), 
            new Vector2(10.78f, -8.88f), new Vector2(-2.22f, -13.78f), 
            new Vector2(-7.78f, 11.6f), new Vector2(0.59f, -13.96f), 
            new Vector2(-8.97f, 10.75f), new Vector2(-13.63f, 3.23f), 
            new Vector2(1.07f, 13.97f), new Vector2(-6.65f, 12.33f), 
            new Vector2(-0.24f, 14.03f), new Vector2(12.11f, 7.22f), 
            new Vector2(-13.33f, 4.63f), new Vector2(13.78f, -3.07f), 
            new Vector2(-4.22f, 13.48f), new Vector2(4.4f, -13.43f), 
            new Vector2(2.16f, -13.97f), new Vector2(4.97f, 13.28f), 
            new Vector2(12.57f, -6.65f), new Vector2(14.22f, 0.28f), 
            new Vector2(-12.94f, -6.04f), new Vector2(-7.6f, -12.11f), 
            new Vector2(-14.32f, -0.45f), new Vector2(-13.71f, -4.18f), 
            new Vector2(11.47f, 8.64f), new Vector2(-13.03f, 6.05f), 
            new Vector2(-3.29f, -14f), new Vector2(-1.26f, 14.35f), 
            new Vector2(6.06f, 13.09f), new Vector2(13.66f, -4.67f), 
            new Vector2(-11.81f, -8.3f), new Vector2(8.45f, 11.7f), 
            new Vector2(-5.57f, -13.37f), new Vector2(-10.56f, -9.92f), 
            new Vector2(10.16f, 10.35f), new Vector2(-9.7f, -10.81f), 
            new Vector2(9.41f, 11.09f), new Vector2(-3.45f, 14.15f), 
            new Vector2(-14.4f, -2.21f), new Vector2(-13.64f, -5.31f), 
            new Vector2(-10.11f, 10.61f), new Vector2(12.48f, -7.77f), 
            new Vector2(14.7f, -0.79f), new Vector2(14.65f, -1.98f), 
            new Vector2(-11.93f, 8.74f), new Vector2(3.88f, 14.27f), 
            new Vector2(11.95f, -8.71f), new Vector2(5.84f, -13.6f), 
            new Vector2(-11.53f, -9.29f), new Vector2(-12.8f, -7.47f), 
            new Vector2(7.07f, 13.04f), new Vector2(-11.1f, 9.84f), 
            new Vector2(-5.97f, 13.59f), new Vector2(-4.32f, -14.2f), 
            new Vector2(0.36f, 14.84f), new Vector2(-1.89f, -14.74f), 
            new Vector2(-2.34f, 14.68f), new Vector2(14.78f, 1.59f), 
            new Vector2(-0.54f, -14.86f), new Vector2(14.63f, 2.7f), 
            new Vector2(13.81f, 5.55f), new Vector2(-7.13f, -13.07f), 
            new Vector2(-14.81f, 1.55f), new Vector2(-7.8f, 12.69f), 
            new Vector2(-14.55f, -3.2f), new Vector2(7.97f, 12.6f), 
            new Vector2(2.89f, 14.63f), new Vector2(14.4f, -3.89f), 
            new Vector2(6.88f, -13.23f), new Vector2(12.49f, 8.15f), 
            new Vector2(-9.02f, 11.88f), new Vector2(13.52f, -6.31f), 
            new Vector2(14.25f, 4.43f), new Vector2(9.56f, -11.47f), 
            new Vector2(-14.41f, 3.91f), new Vector2(13.46f, 6.5f), 
            new Vector2(8.61f, -12.22f), new Vector2(-14.71f, 2.67f), 
            new Vector2(10.53f, -10.62f), new Vector2(-14.9f, -1.31f), 
            new Vector2(7.78f, -12.78f), new Vector2(-5.06f, 14.08f), 
            new Vector2(11.15f, 10f), new Vector2(-12.71f, 7.92f), 
            new Vector2(3.31f, -14.61f), new Vector2(-9.23f, -11.79f), 
            new Vector2(-13.92f, 5.54f), new Vector2(1.24f, -14.93f), 
            new Vector2(1.82f, 14.88f), new Vector2(11.45f, -9.68f), 
            new Vector2(-14.99f, 0.43f), new Vector2(-13.23f, 7.06f), 
            new Vector2(-6.94f, 13.3f)};

    /// <summary>
    /// Fixed store identifiers: AppleStoreID returns the paid one, and the Android package ID also
    /// serves as the billing product prefix.
    /// </summary>
    private const string c_paidAppleStoreID = "PAID_APPLE_STORE_ID";
    private const string c_freeAppleStoreID = "FREE_APPLE_STORE_ID";
    private const string c_androidStoreID = "com.mitara.brainsss";

    /// <summary>
    /// Set by callers before DoLevelScoring, which dereferences it right away with no null check.
    /// </summary>
    private static LevelDef s_currentLevel = null;
    /// <summary>
    /// Starts at NONE and changes only through the GameState setter.
    /// </summary>
    private static BrainsssGameState s_gameState = BrainsssGameState.NONE;
    /// <summary>
    /// Cache for LevelStateManager, filled lazily from the loaded scene on the first read.
    /// </summary>
    private static BrainsssLevelStateManager s_levelStateManager = null;
    /// <summary>
    /// Written by the Hero setter next to the stored UID; the Hero getter reads BrainsssUserStats
    /// instead of this field.
    /// </summary>
    private static HeroDef s_hero = null;
    /// <summary>
    /// Reset to Default at the start of each DoLevelScoring call, so it describes only the most
    /// recent scoring.
    /// </summary>
    private static UserLevelScoreStatus s_userLevelScoreStatus;
    private static bool s_rageActive = false;
    /// <summary>
    /// Stars gained by the last saved scoring; it stays 0 when nothing improved or p_skipSave was
    /// true.
    /// </summary>
    private static int s_newStarsAdded = 0;

    /// <summary>
    /// Ten locked entries until UpdateComicLocks replaces the array with one sized to the phase
    /// count. The first GetUnlockedComicIndex call compares against this initial array.
    /// </summary>
    private static bool[] s_comicLocks = new bool[10]
    { true, true, true, true, true, 
      true, true, true, true, true };
    /// <summary>
    /// Ten locked entries until UpdatePhaseLocks replaces the array with one sized to the phase
    /// count. IsPhaseLocked reads this initial array if no update has run yet.
    /// </summary>
    private static bool[] s_phaseLocks = new bool[10]
    { true, true, true, true, true, 
      true, true, true, true, true };
    /// <summary>
    /// Number of QueryDrop calls left until the next drop. The starting value of -1 forces a fresh
    /// roll on the first call.
    /// </summary>
    private static int s_dropCounter = -1;
    /// <summary>
    /// Returns the live array, not a copy, so a caller's writes change the lock state seen here
    /// until the next UpdatePhaseLocks.
    /// </summary>
    public static bool[] PhaseLocks
    {
        get
        {
            return s_phaseLocks;
        }
    }
    /// <summary>
    /// Returns the live comic lock array; UpdateComicLocks swaps in a new one, so a reference kept
    /// from before an update goes stale.
    /// </summary>
    public static bool[] ComicLocks
    {
        get
        {
            return s_comicLocks;
        }
    }
    /// <summary>
    /// Returns true when the entry is locked. A null or too-short array, a set flag, or an unbought
    /// pack each lock it. p_index serves both as the PhaseDef index and as the lock array index.
    /// phaseDef is dereferenced before p_locks is checked, so a lookup that returns null throws
    /// here even when the array is null.
    /// </summary>
    public static bool IsLocked(int p_index, ref bool[] p_locks)
    {
        PhaseDef phaseDef = PhaseDef.Get(p_index);
        bool wasBought = IsPhasePackBought(phaseDef.m_packID);
        return p_locks == null || p_index >= p_locks.Length || p_locks[p_index] || !wasBought;
    }
    /// <summary>
    /// Uses the array from the last UpdatePhaseLocks, or the initial ten locked entries if no
    /// update has run.
    /// </summary>
    public static bool IsPhaseLocked(int p_index)
    {
        return IsLocked(p_index, ref s_phaseLocks);
    }
    /// <summary>
    /// Pads the index to four digits: 7 gives the suffix 0007 and 42 gives 0042. The width is only
    /// a minimum, so 12345 stays 12345.
    /// </summary>
    public static string PhasePackStoreID(int p_index)
    {
        return "brainsss_phasePack_" + String.Format("{0, 4:0000}", p_index);
    }
    /// <summary>
    /// A full-game purchase overrides per-pack purchases, so once it is set every pack counts as
    /// bought.
    /// </summary>
    public static bool IsPhasePackBought(int p_index)
    {
        return BrainsssUserStats.FullGameBought || BrainsssUserStats.GetPhasePackBought(p_index);
    }

    /// FREE VS PAID
    public static bool BrainsssFree { get { return false; } }

    // BILLING
    public static string[] ProductIdentifiers
    {
        // Builds a new array on each read, so callers may keep or change it. The three IDs share
        // the package prefix and line up by index with ProductSuccessStrings.
        get {
            string prefix = ProductPrefix;
            return new string[] { prefix + ".plus1000BB", prefix + ".plus7000BB", prefix + ".plus30000BB" };
        }
    }
    public static string[] ProductSuccessStrings
    {
        get
        {
            // Index 0, 1 and 2 match the product at the same index in ProductIdentifiers, so the
            // two arrays must be edited together.
            return new string[] {"1000BB has been added", "7000BB has been added", "30000BB has been added"};
        }
    }
    public static string ProductPrefix
    {
        get
        {
            // The Android package ID doubles as the billing product prefix.
            return c_androidStoreID;
        }
    }
    public static string UserAgent
    {
        get
        {
            // Version() supplies the middle part, so this header changes with every app version.
            return "BrainsssAndroid/" + Version() + " (Unity, Brainsss)";
        }
    }
    public static bool CasualMode
    {
        get
        {
            // Persisted in BrainsssUserStats with false as the default. The Hero key, the scoring
            // targets and achievement reporting all branch on it.
            return BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.casualMode, false);
        }
        set
        {
            BrainsssUserStats.SetValue(BrainsssUserStats.GlobalKeys.casualMode, value);
        }
    }
    public static string Language
    {
        get {
            // Returns english when no language is stored.
            return BrainsssUserStats.GetValue(BrainsssUserStats.GlobalKeys.language, "english");
        }
        set {
            BrainsssUserStats.SetValue(BrainsssUserStats.GlobalKeys.language, value);
        }
    }
    /// <summary>
    /// Plain static flag; setting it has no side effects.
    /// </summary>
    public static bool RageActive
    {
        get
        {
            return s_rageActive;
        }
        set
        {
            s_rageActive = value;
        }
    }
    /// <summary>
    /// Plain reference with no checks. DoLevelScoring needs it set to a level before it runs.
    /// </summary>
    public static LevelDef CurrentLevel
    {
        get
        {
            return s_currentLevel;
        }
        set
        {
            s_currentLevel = value;
        }
    }
    /// <summary>
    /// Plain static value; the setter triggers nothing.
    /// </summary>
    public static BrainsssGameState GameState
    {
        get 
        {
            return s_gameState;
        }
        set 
        {
            s_gameState = value;
        }
    }
    /// <summary>
    /// Searches the loaded scene the first time and caches the result. If nothing is found, it logs
    /// an error and returns null, and the next read searches again because the cache is still null.
    /// The setter lets a manager register itself or clear the cache.
    /// </summary>
    public static BrainsssLevelStateManager LevelStateManager
    {
        get 
        {
            if (s_levelStateManager == null)
            {
                s_levelStateManager = UnityEngine.Object.FindObjectOfType(typeof(BrainsssLevelStateManager)) as BrainsssLevelStateManager;
                if (s_levelStateManager == null)
                    GlobalDebug.LogError("LevelStateManager is null!");
            }
            return s_levelStateManager;
        }
        set 
        {
            s_levelStateManager = value;
        }
    }
    /// <summary>
    /// Casual and strategy modes keep separate hero choices under different keys. An unknown stored
    /// UID falls back to h_tux and overwrites the stored value, so the next read resolves directly.
    /// </summary>
    public static HeroDef Hero
    {
        get
        {
            BrainsssUserStats.GlobalKeys key = BrainsssUserStats.GlobalKeys.hero;
            if (CasualMode) key = BrainsssUserStats.GlobalKeys.heroCasual;
            HeroDef value = HeroDef.Get(BrainsssUserStats.GetValue(key, "h_tux"));
            if (value == null)
            {
                value = HeroDef.Get("h_tux");
                BrainsssUserStats.SetValue(key, "h_tux");
            }
            return value;
        }
        set 
        {
            BrainsssUserStats.GlobalKeys key = BrainsssUserStats.GlobalKeys.hero;
            if (CasualMode) key = BrainsssUserStats.GlobalKeys.heroCasual;
            // value must not be null, because its UID is read here. The key is chosen from
            // CasualMode at the moment of the set, so switching modes later reads the other key.
            BrainsssUserStats.SetValue(key, value.UID);
            s_hero = value;
        }
    }
    /// <summary>
    /// Holds the result of the last DoLevelScoring; a read before any scoring returns the field's
    /// initial value.
    /// </summary>
    public static UserLevelScoreStatus UserLevelScoreStatus
    {
        get
        {
            return s_userLevelScoreStatus;
        }
        set
        {
            s_userLevelScoreStatus = value;
        }
    }
    /// <summary>
    /// Set by DoLevelScoring only when stars rise and saving is on; the setter lets callers clear
    /// it after showing it.
    /// </summary>
    public static int NewStarsAdded
    {
        get
        {
            return s_newStarsAdded;
        }
        set 
        { 
            s_newStarsAdded = value; 
        }   
    }
    
    /// <summary>
    /// Rebuilds the phase lock array at the current phase count. It assigns a new array instead of
    /// editing the old one, which lets GetUnlockedPhaseIndex keep the old array for comparison.
    /// </summary>
    public static void UpdatePhaseLocks()
    {          
        LevelDef.ParseGameData();
        List<PhaseDef> phases = PhaseDef.s_phaseDefs;
        s_phaseLocks = new bool[phases.Count];
        bool unlockAll = BrainsssUserStats.UnlockAllPhases;

        for (int i = 0; i < phases.Count; i++)
        {
            // A coming-soon phase stays locked even when unlock-all is set. Any other phase opens
            // once total stars reach its threshold: with 30 needed, 28 collected stays locked and
            // 30 collected opens it.
            if (!phases[i].m_comingSoon && (unlockAll || phases[i].m_starsNeeded <= BrainsssUserStats.TotalStarsCollected))
                s_phaseLocks[i] = false;
            else
                s_phaseLocks[i] = true;
        }
    }   
    /// <summary>
    /// Counts calls down to a drop. When the counter is at or below zero, it rolls a new count in
    /// [s_dropMin, s_dropMax]; the +1 is needed because the int Range upper bound is exclusive. It
    /// then decrements and returns true only on reaching zero. A roll of 3 makes the calls return
    /// false, false, true, and the next call rolls again.
    /// </summary>
    public static bool QueryDrop()
    {
        if (s_dropCounter <= 0)
            s_dropCounter = UnityEngine.Random.Range(GlobalsDef.s_dropMin, GlobalsDef.s_dropMax + 1);
        s_dropCounter--;

        if (s_dropCounter == 0)
            return true;

        return false;
    }
    /// <summary>
    /// Read straight from GlobalsDef on each access, so changes there take effect at once.
    /// </summary>
    public static float DropPickup
    {
        get
        {
            return GlobalsDef.s_dropPickup;
        }
    }
    /// <summary>
    /// Read straight from GlobalsDef on each access.
    /// </summary>
    public static float DropRange
    {
        get
        {
            return GlobalsDef.s_dropRange;
        }
    }
    public static void OneStarAllLevels()
    {
    }

    /// <summary>
    /// Rebuilds the comic locks, unlocking each phase whose every level has at least one star in
    /// either mode, then reports progress achievements outside casual mode.
    /// </summary>
    public static void UpdateComicLocks()
    {
        LevelDef.ParseGameData();
        List<PhaseDef> phases = PhaseDef.s_phaseDefs;
        s_comicLocks = new bool[phases.Count];

        // Tracks the last index of the unbroken run of complete phases starting at index 0; it
        // moves to i only when i-1 ended the run. With completion true, true, false, true it ends
        // at 1, because the gap at index 2 stops the run.
        int nextIndex = -1;
        for (int i = 0; i < phases.Count; i++)
        {
            if (IsPhaseComplete(phases[i]))
            {
                s_comicLocks[i] = false;
                if (nextIndex == i - 1)
                    nextIndex = i;
            }
            else
            {
                s_comicLocks[i] = true;
            }
        }

        if (!CasualMode)
        {
            // Level counts come from GetLevelStarsCollected across all phases, so each of these
            // achievements needs 20 levels at the given star threshold.
            if (TotalLevelsCompleted(3) >= 20)
                BrainsssAchievements.ReportAchieved3StarsOrBetterIn20(true);

            if (TotalLevelsCompleted(2) >= 20)
                BrainsssAchievements.ReportAchieved2StarsOrBetterIn20(true);

            // A nextIndex of 4 or more means phases 0 through 4 are all complete with no gap.
            if (nextIndex >= 4)
                BrainsssAchievements.ReportCompletedAllBaseLevels(true);
        }
    }
    /// <summary>
    /// A level counts as done when either its strategy or its casual star count is above zero. The
    /// loop stops at the first starless level, and a phase with no levels counts as complete.
    /// </summary>
    public static bool IsPhaseComplete(PhaseDef p_phase)
    {
        foreach (LevelDef level in p_phase.m_levels)
        {
            int strategyStars = BrainsssUserStats.GetLevelStarsCollectedStrategy(level.UID, 0);
            int casualStars = BrainsssUserStats.GetLevelStarsCollectedCasual(level.UID, 0);
            int stars = Mathf.Max(casualStars, strategyStars);
            if (stars == 0)
                return false;
        }
        return true;
    }
    /// <summary>
    /// Returns the first phase that was locked before this call and is open after it, or -1. The
    /// old array reference stays valid because UpdatePhaseLocks assigns a new array. For example,
    /// old false, true, true and new false, false, true give 1. On the first call, the old array is
    /// the initial ten locked entries, so the first open phase is reported.
    /// </summary>
    public static int GetUnlockedPhaseIndex()
    {
        bool[] previousLocks = s_phaseLocks;
        UpdatePhaseLocks();
        if (previousLocks.Length == 0 || s_phaseLocks.Length == 0)
            return -1;
        for (int i = 0; i < previousLocks.Length; i++)
        {
            // If the phase list shrank, scanning past its new end returns -1 instead of indexing
            // out of range.
            if (i >= s_phaseLocks.Length)
                return -1;
            // Skips entries that were already open and entries that are still locked; only a
            // change from locked to open falls through.
            if (!previousLocks[i] || (previousLocks[i] && s_phaseLocks[i]))
                continue;
            return i;
        }
        return -1;
    }
    /// <summary>
    /// Runs the same comparison as GetUnlockedPhaseIndex on the comic locks. Its call to
    /// UpdateComicLocks also reports achievements as a side effect.
    /// </summary>
    public static int GetUnlockedComicIndex()
    {
        bool[] previousLocks = s_comicLocks;
        UpdateComicLocks();
        if (previousLocks.Length == 0 || s_comicLocks.Length == 0)
            return -1;
        for (int i = 0; i < previousLocks.Length; i++)
        {
            if (i >= s_comicLocks.Length)
                return -1;
            if (!previousLocks[i] || (previousLocks[i] && s_comicLocks[i]))
                continue;
            return i;
        }
        return -1;
    }
    /// <summary>
    /// Collects levels, in phase order, whose stored star count is at least p_minStarLevel. The
    /// lookup default is 0, so with p_minStarLevel 0 a level with no record still passes.
    /// </summary>
    public static List<LevelDef> GetLevelsWithStarLevel(int p_minStarLevel)
    {
        List<LevelDef> levels = new List<LevelDef>();
        foreach (PhaseDef phase in PhaseDef.s_phaseDefs)
        {
            foreach (LevelDef level in phase.m_levels)
            {
                if (BrainsssUserStats.GetLevelStarsCollected(level.UID, 0) < p_minStarLevel)
                    continue;
                levels.Add(level);
            }
        }
        return levels;
    }
    /// <summary>
    /// Only the count is used, but the full list is built on each call.
    /// </summary>
    private static int TotalLevelsCompleted(int p_minStarLevel)
    {
        List<LevelDef> levels = GetLevelsWithStarLevel(p_minStarLevel);
        return levels.Count;
    }
    /// <summary>
    /// Starts at -1 and counts up after each phase whose levels all meet p_minStarLevel, stopping
    /// at the first level that falls short. If phases 0 and 1 pass and phase 2 misses, the result
    /// is 1; a miss in phase 0 gives -1.
    /// </summary>
    private static int GetPhaseCompletion(int p_minStarLevel)
    {
        int phaseCount = -1;
        foreach (PhaseDef phase in PhaseDef.s_phaseDefs)
        {
            foreach (LevelDef level in phase.m_levels)
            {
                if (BrainsssUserStats.GetLevelStarsCollected(level.UID, 0) < p_minStarLevel)
                    return phaseCount; 
            }
            phaseCount++;
        }
        return phaseCount;
    }
    
    /// <summary>
    /// Scores the current level and saves the results.
    /// </summary>
    public static void DoLevelScoring()
    {
        DoLevelScoring(false);
    }
    /// <summary>
    /// Builds UserLevelScoreStatus for CurrentLevel from live level data, choosing the rule by
    /// level type. With p_skipSave true, it fills the status but writes no records, stars,
    /// currency, achievements or counters. Any level type other than the three handled leaves score
    /// at 0.
    /// </summary>
    public static void DoLevelScoring(bool p_skipSave)
    {
        s_userLevelScoreStatus = global::UserLevelScoreStatus.Default;
        s_newStarsAdded = 0;
        int score = 0;

        // Time trial, where a lower time is better. The default float.MaxValue marks a missing
        // record, so any finished time beats it.
        if (s_currentLevel.Type == LevelType.TimeTrial)
        {                  
            float lastTimer = BrainsssUserStats.GetLevelCounter(s_currentLevel.UID, float.MaxValue, BrainsssUserStats.LevelKeys.bestTime);
            // Flooring to whole seconds makes the record and the next target compare in seconds;
            // 95.7 becomes 95.
            float thisTimer = Mathf.Floor(BrainsssLevel.GameTime);
            
            score = s_currentLevel.GetScoreLevel(thisTimer, true);

            s_userLevelScoreStatus.m_lastTimer = lastTimer;
            s_userLevelScoreStatus.m_thisTimer = thisTimer;
            // Scores 1 and 2 point to the next star threshold for the active mode. Otherwise, when
            // the run did not beat the record, the target is one second under it: a best of 90 and
            // a run of 95 give 89. A new record leaves m_nextTimer at its default.
            if (score == 1) 
                s_userLevelScoreStatus.m_nextTimer = CasualMode ? s_currentLevel.m_casualTwoStarScore : s_currentLevel.TwoStarScore;
            else if (score == 2) 
                s_userLevelScoreStatus.m_nextTimer = CasualMode ? s_currentLevel.m_casualThreeStarScore : s_currentLevel.ThreeStarScore;
            else if (thisTimer >= lastTimer)
                s_userLevelScoreStatus.m_nextTimer = lastTimer - 1;

            // Saved only on a strict improvement, so a tie keeps the old record.
            if (!p_skipSave && lastTimer > thisTimer)
                BrainsssUserStats.SetLevelCounter(s_currentLevel.UID, thisTimer, BrainsssUserStats.LevelKeys.bestTime);
        }
        else if (s_currentLevel.Type == LevelType.Survival)
        {
            // Survival, where more zombies alive at the end is better; a missing record reads as
            // 0.
            int lastSaved = BrainsssUserStats.GetLevelCounter(s_currentLevel.UID, 0, BrainsssUserStats.LevelKeys.zombieSaved);
            List<Entity> zombies = BrainsssLevel.EntityManger.GetEntitySet(typeof(Zombie));
            int thisSaved = 0;
            // Null entries and killed zombies are left out of the count.
            foreach (Entity k in zombies)
                if (k != null && !k.Killed)
                    thisSaved++;
            
            // Called without the second argument used in the two modes where a smaller value is
            // the better record.
            score = s_currentLevel.GetScoreLevel(thisSaved);           
            s_userLevelScoreStatus.m_lastCounterScore = lastSaved;
            s_userLevelScoreStatus.m_thisCounterScore = thisSaved;
            // A result below the record sets the target one above it: a record of 6 and a result
            // of 4 give 7.
            if (score == 1) 
                s_userLevelScoreStatus.m_nextCounterScore = (int)(CasualMode ? s_currentLevel.m_casualTwoStarScore : s_currentLevel.TwoStarScore);
            else if (score == 2) 
                s_userLevelScoreStatus.m_nextCounterScore = (int)(CasualMode ? s_currentLevel.m_casualThreeStarScore : s_currentLevel.ThreeStarScore);
            else if (thisSaved < lastSaved)
                s_userLevelScoreStatus.m_nextCounterScore = lastSaved + 1;

            if (!p_skipSave && lastSaved < thisSaved) 
                BrainsssUserStats.SetLevelCounter(s_currentLevel.UID, thisSaved, BrainsssUserStats.LevelKeys.zombieSaved);
        }
        else if (s_currentLevel.Type == LevelType.TowerDefense)
        {
            // Tower defense, where fewer escaped humans is better. int.MaxValue marks a missing
            // record, so a first result below it is saved.
            int lastEscaped = BrainsssUserStats.GetLevelCounter(s_currentLevel.UID, int.MaxValue, BrainsssUserStats.LevelKeys.humansEscaped);
            int thisEscaped = BrainsssLevel.EntityManger.m_escapedHumansCount;
            
            score = s_currentLevel.GetScoreLevel(thisEscaped, true);            
            s_userLevelScoreStatus.m_lastCounterScore = lastEscaped;
            s_userLevelScoreStatus.m_thisCounterScore = thisEscaped;
            // A result worse than the record sets the target one below it: a record of 3 and a
            // result of 5 give 2.
            if (score == 1) 
                s_userLevelScoreStatus.m_nextCounterScore = (int)(CasualMode ? s_currentLevel.m_casualTwoStarScore : s_currentLevel.TwoStarScore);
            else if (score == 2) 
                s_userLevelScoreStatus.m_nextCounterScore = (int)(CasualMode ? s_currentLevel.m_casualThreeStarScore : s_currentLevel.ThreeStarScore);
            else if (thisEscaped > lastEscaped)
                s_userLevelScoreStatus.m_nextCounterScore = lastEscaped - 1;
            
            if (!p_skipSave && lastEscaped > thisEscaped) 
                BrainsssUserStats.SetLevelCounter(s_currentLevel.UID, thisEscaped, BrainsssUserStats.LevelKeys.humansEscaped);
        }
        
        // New stars are measured against the count stored for this level before this run.
        int lastStarScore = BrainsssUserStats.GetLevelStarsCollected(s_currentLevel.UID, 0);        
        s_userLevelScoreStatus.m_lastStarScore = lastStarScore;
        s_userLevelScoreStatus.m_thisStarScore = score;

        // New stars are capped at three per level. A stored 1 and a score of 4 give min(3, 4) - 1
        // = 2 new stars; a negative difference clamps to 0.
        int starScoreIncreaseCount = Mathf.Max(0, Mathf.Min(3, score) - lastStarScore);         
        // The stored count takes the raw score, so a 4 is kept even when it adds no stars over a
        // stored 3.
        if (!p_skipSave && score - lastStarScore > 0) 
            BrainsssUserStats.SetLevelStarsCollected(s_currentLevel.UID, score);
        // Currency grows by 25 per new star, so two new stars add 50. Both totals change only when
        // saving is on.
        if (!p_skipSave && starScoreIncreaseCount > 0) 
        { 
            s_newStarsAdded = starScoreIncreaseCount;
            BrainsssUserStats.TotalStarsCollected += starScoreIncreaseCount; 
            BrainsssUserStats.TotalBrainsssBucks += (starScoreIncreaseCount * 25);
        }

        // A score of 4 reports the per-level achievement only when no powerup upgrade of this
        // level is active.
        if (!p_skipSave && score == 4)
        {
            // Starts true, so a level with no powerups counts as played without any; the first
            // active powerup ends the search.
            bool noPowerupUsed = true;
            foreach (LevelPowerupDef powerup in s_currentLevel.Powerups)
            {
                bool powerupStatus = LevelUpgradeManager.GetLevelUpgradeStatus(s_currentLevel, powerup);
                if(!powerupStatus)
                    continue;

                noPowerupUsed = false;
                break;
            }
            if (noPowerupUsed)
                BrainsssAchievements.Report4StarLevel(s_currentLevel);
        }
     
        if (!p_skipSave)
        {
            // Every saved scoring counts as one more success for the level, whatever the score.
            BrainsssUserStats.IncLevelCounter(s_currentLevel.UID, 1, BrainsssUserStats.LevelKeys.success);
            // Fetched again here because the survival branch's list is local to that branch.
            List<Entity> zombies = BrainsssLevel.EntityManger.GetEntitySet(typeof(Zombie));
            // Sets FinishWith1Zombie when the zombie entity set holds exactly one entry and at
            // most one zombie escaped.
            if (zombies != null && zombies.Count == 1 && BrainsssLevel.EntityManger.m_escapedZombiesCount <= 1) 
                BrainsssUserStats.FinishWith1Zombie = true;
        }
    }
    
    
    /// UTIL
    public static string Version()
    {
        // Delegates to AppVersion; UserAgent embeds this string.
        return MitaRa.AppVersion.GetString();
    }
    /// <summary>
    /// Returns the paid ID whatever BrainsssFree says.
    /// </summary>
    public static string AppleStoreID
    {
        get
        {
            return c_paidAppleStoreID;
        }
    }
    /// <summary>
    /// The paid, plain and rating links all return the same market URI, so they open the same page.
    /// </summary>
    public static string PaidStoreURL
    {
        get {
            return "market://details?id=com.mitara.brainsss";
        }
    }
    public static string StoreURL
    {
        get
        {
             return "market://details?id=com.mitara.brainsss";
        }
    }
    public static string StoreRateURL
    {
        get {
            return "market://details?id=com.mitara.brainsss";
        }
    }
    /// <summary>
    /// Only the exact empty string is skipped; any other value, null included, goes on to
    /// Application.OpenURL.
    /// </summary>
    public static void OpenURLDirect(string p_url)
    {
        if (p_url == string.Empty)
            return;
        Application.OpenURL(p_url);
    }
    /// <summary>
    /// Forwards unchanged to OpenURLDirect, so both entry points behave the same.
    /// </summary>
    public static void OpenURL(string p_url)
    {
        OpenURLDirect(p_url);
    }
}
