/*
 * Achievement service, initialized with ids; it loads, saves, unlocks and locks them, raising
 * load, save and unlock events.
 */
using System;

public interface IAchievementsService
{
    void Initialize(params string[] achs);

    event Action<string[]> LoadAchievementsEvent;
    event Action SaveAchievementsEvent;
    event Action<string> AchievementUnlockedEvent;

    bool LoadAchievements();
    bool SaveAchievements();

    bool Unlock(params string[] achIds);
    bool Lock(params string[] achIds);
}
