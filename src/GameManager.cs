/*
 * Holds the level's run state in statics that Awake resets, and exposes them through static calls.
 * StartLevel spawns enemy copies when none are alive, tells the tutorial and resets the HUD. Each
 * enemy death checks for survivors. The last death ends play and, after a second, saves progress
 * and returns to the chapter screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour {

    public static GameManager Instance;

    public Bounds Field;
    public List<EnemyController> LevelEnemies;
    public FightPanel Hud;
    public ChapterSelect ChapterScreen;

    [System.NonSerialized]
    public Transform Wall;

    private static bool playing, paused;
    private static int level;

    void Awake() {
        Instance = this;
        playing = paused = false;
        level = 0;
    }

    public static bool IsGamePlaying() {
        return playing && !paused;
    }

    public static int GetCurrentLevel() {
        return level;
    }

    public static Transform GetWall() {
        return Instance.Wall;
    }

    public static void StartLevel(int lv) {
        level = lv;
        playing = true;
        paused = false;
        // Copies of the templates are made only when no enemies are alive, so enemies already on
        // the field carry over.
        if (FindObjectsOfType<EnemyController>().Length == 0) {
            foreach (var e in Instance.LevelEnemies) Instantiate(e.gameObject);
        }
        // The tutorial may end here, which changes the loadout the icons read.
        TutorialManager.OnLevelStart();
        Instance.Hud.gameObject.SetActive(true);
        Instance.Hud.ResetIcons();
    }

    public static void Pause() {
        paused = true;
    }

    public static void Resume() {
        paused = false;
    }

    public static void OnEnemyDead(EnemyController ec) {
        TutorialManager.OnEnemyDead();
        foreach (var e in FindObjectsOfType<EnemyController>()) {
            // The dying enemy is skipped because Destroy takes effect only at the end of the
            // frame. Any other enemy with Hp left keeps the level going.
            if (e != ec && e.Hp > 0) return;
        }
        playing = false;
        Instance.StartCoroutine(Instance.EndLevel());
    }

    IEnumerator EndLevel() {
        yield return new WaitForSeconds(1);
        Hud.gameObject.SetActive(false);
        // Progress advances only when the level played is the furthest one saved, so replaying an
        // earlier level changes nothing.
        if (level == DataManager.GetCurrentLevel()) DataManager.SetCurrentLevel(level + 1);
        ChapterScreen.Show();
    }
}
