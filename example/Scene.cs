/*
 * Builds the whole game by hand: an inactive Scene root holding the camera, the ground, the
 * managers, enemies, turrets, skill indicators and the UI canvas, and an inactive Prefabs root
 * holding templates. Small helpers create objects, place them, switch them off and swap
 * placeholder children for the real objects. The many fields are wired while the Scene root is
 * inactive. It is activated only at the end and then stepped once. The scene and canvas fields
 * stay set for Program's lookups and screen points. BuildExport sets up a separate small scene for
 * the texture exporter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// Builds the scenes in code, as Unity would load them.
public static partial class Program
{
	/// <summary>
	/// canvas marks the UI subtree, whose objects ScreenPoint treats as being at screen
	/// coordinates.
	/// </summary>
	static Transform scene, prefabs, canvas;

	static GameObject Obj(string name, Transform parent)
	{
		var go = new GameObject(name);
		// With worldPositionStays false, the new object takes the parent's space without being
		// moved to keep its world pose.
		go.transform.SetParent(parent, false);
		return go;
	}

	static T At<T>(T c, float x, float y, float z = 0) where T : Component
	{
		// This sets the world position, not the local one.
		c.transform.position = new Vector3(x, y, z);
		return c;
	}

	static T Load<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component
		=> At(Engine.Load<T>(name, parent), x, y, z);

	static T Add<T>(string name, Transform parent, float x, float y) where T : Component
		=> At(Obj(name, parent).AddComponent<T>(), x, y);

	static T Off<T>(T c) where T : Component
	{
		c.gameObject.SetActive(false);
		return c;
	}

	// Points a field at the real object instead of the child Load made for it.
	static T Re<T>(T made, T real) where T : Component
	{
		// Only the placeholder's game object is destroyed, and the caller stores the returned real
		// object in the field.
		Object.Destroy(made.gameObject);
		return real;
	}

	// Puts t under parent at (x, 0, z), facing the parent's forward.
	static Transform Under(Transform t, Transform parent, float x, float z)
	{
		t.SetParent(parent, false);
		t.localPosition = new Vector3(x, 0, z);
		t.localRotation = Quaternion.identity;
		return t;
	}

	static void Box(GameObject go, Vector3 center, Vector3 size)
	{
		var b = go.AddComponent<BoxCollider>();
		b.center = center;
		b.size = size;
	}

	static Sprite Spr(string name)
	{
		// Each sprite is a blank 4x4 texture named so that show and call print something readable.
		var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
		s.name = name;
		return s;
	}

	static Texture[] Textures() => new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4) };

	static Transform Projectile(string name, bool gravity)
	{
		var p = Engine.Load<TurretProjectile>(name + "Projectile", prefabs);
		// The rigidbody gives every projectile physics, and gravity is turned on only when asked.
		p.gameObject.AddComponent<Rigidbody>().useGravity = gravity;
		return p.transform;
	}

	static Transform[] Points(Turret t, string name, int n)
	{
		// The points are spread sideways 0.4 apart around the centre, one unit ahead. For n = 4
		// the x values are -0.6, -0.2, 0.2 and 0.6; for n = 2 they are -0.2 and 0.2.
		return Enumerable.Range(0, n).Select(i => Under(Obj(name + (i + 1), t.RotatePart).transform, t.RotatePart, (i - (n - 1) / 2f) * 0.4f, 1)).ToArray();
	}

	public static void BuildGame()
	{
		Engine.Reset();
		scene = new GameObject("Scene").transform;
		// The root stays inactive until every field is set, so no component under it starts
		// half-wired.
		scene.gameObject.SetActive(false);
		prefabs = new GameObject("Prefabs").transform;
		// The Prefabs root is never activated, so the templates under it never run.
		prefabs.gameObject.SetActive(false);
		LayerMask hitMask = LayerMask.GetMask("Ground", "Enemy");

		// The camera stands beyond the far end at z 56 and looks down the field toward z 18.
		var cam = Load<Camera>("MainCamera", scene, 34.5f, 14, 56);
		cam.transform.LookAt(new Vector3(34.5f, 0, 18));
		var ground = Obj("Ground", scene);
		ground.layer = LayerMask.NameToLayer("Ground");
		ground.transform.position = new Vector3(34.5f, 0.2f, 20);
		Box(ground, Vector3.zero, new Vector3(30, 1, 40));

		var gm = Load<GameManager>("GameManager", scene);
		// The field spans x 19.5 to 49.5 and z 0 to 40 at height 0.7. EnemyController stops
		// enemies at its max z of 40.
		gm.Field = new Bounds(new Vector3(34.5f, 0.7f, 20), new Vector3(30, 0, 40));
		gm.LevelEnemies = new List<EnemyController>();
		// The three start points pair by index: (34.5, 12), (30, 8) and (39, 6).
		float[] ex = { 34.5f, 30, 39 }, ez = { 12, 8, 6 };
		for (int i = 0; i < 3; i++)
		{
			// The template stays under Prefabs and a copy goes into the scene. LevelEnemies keeps
			// the templates, which StartLevel and the enemy command copy.
			var e = Load<EnemyController>("Enemy" + (i + 1), prefabs, ex[i], 0.7f, ez[i]);
			e.gameObject.layer = LayerMask.NameToLayer("Enemy");
			// The centre one unit up makes the 2-high box run from the feet to 2 above the origin.
			Box(e.gameObject, Vector3.up, new Vector3(1, 2, 1));
			e.hud.localPosition = new Vector3(0, 2.5f, 0);
			// The effect starts off so that JustShowDamageEffect's off-then-on can restart it.
			Off(e.DamageEffect);
			gm.LevelEnemies.Add(e);
			Object.Instantiate(e.gameObject, scene);
		}

		var tm = Load<TurretManager>("TurretManager", scene);
		tm.HitMask = hitMask;
		tm.SelectedSprite = Spr("Selected");
		tm.NormalSprite = Spr("Normal");
		tm.DisableSprite = Spr("Disable");
		tm.Turrets = new List<Turret>();
		tm.Sprites = new List<Sprite>();
		var spawnFx = Obj("SpawnEffect", prefabs).transform;
		var hitFx = Obj("HitEffect", prefabs).transform;
		var beam = Engine.Load<Beam>("Beam", prefabs);
		beam.layerMask = hitMask;
		beam.MaxBeamLength = 40;
		beam.BeamFrames = Textures();
		beam.FrameStep = 0.05f;
		beam.beamScale = 2;
		Obj("Line", beam.transform).AddComponent<LineRenderer>();
		var shot = Engine.Load<OneShotBeam>("OneShotBeam", prefabs);
		shot.HitCheck.radius = 0.5f;
		shot.BeamFrames = Textures();
		shot.FrameStep = 0.05f;
		shot.Speed = 30;
		shot.MaxBeamLength = 20;
		shot.beamScale = 2;
		shot.Oscillate = true;
		shot.Points = 4;
		shot.Amplitude = 0.2f;
		shot.OscillateTime = 0.05f;
		// The twelve turret types come from the TurretType values. Each class is named like its
		// enum member and only known at run time, so Load is made generic through reflection.
		for (int id = 0; id < 12; id++)
		{
			string n = ((TurretType)id).ToString();
			var t = (Turret)typeof(Engine).GetMethod("Load").MakeGenericMethod(typeof(Turret).Assembly.GetType(n)).Invoke(null, new object[] { n, scene });
			t.transform.position = new Vector3(34.5f, 0, 45);
			t.RotatePart.localPosition = new Vector3(0, 1.2f, 0);
			// All turrets stand at z 45 past the field end, turned 180 degrees to face down the
			// field toward the enemies.
			t.RotatePart.rotation = Quaternion.Euler(0, 180, 0);
			Under(t.SpawnPoint, t.RotatePart, 0, 1);
			// Ids 6, 8 and 10 share the one beam. The others get their own projectile template,
			// with gravity for ids 9 and 11.
			t.Projectile = Re(t.Projectile, id == 6 || id == 8 || id == 10 ? beam.transform : Projectile(n, id == 9 || id == 11));
			// Id 4 spawns the one-shot beam, and the rest share the plain spawn effect.
			t.SpawnEffect = Re(t.SpawnEffect, id == 4 ? shot.transform : spawnFx);
			t.HitGroundEffect = Re(t.HitGroundEffect, hitFx);
			if (t is Crystal c)
				Under(c.ProjectileIndicator, t.RotatePart, 0, 1);
			if (t is Gatling g)
				g.SpawnEffectPoints = Points(t, "SpawnEffectPoint", 2);
			if (t is Rocket1 r)
				r.SpawnPoints = Points(t, "SpawnPoint", 4);
			if (t is Laser l)
			{
				Under(l.SpawnPoint1, t.RotatePart, -0.3f, 1);
				Under(l.SpawnPoint2, t.RotatePart, 0.3f, 1);
			}
			tm.Turrets.Add(Off(t));
			// Sprites are appended type by type and level by level, so id 2 at level 3 sits at
			// index 2 * 3 + 2 = 8.
			for (int lv = 1; lv <= 3; lv++)
				tm.Sprites.Add(Spr(n + lv));
		}

		var sm = Load<SkillManager>("SkillManager", scene);
		sm.SkillFrameSprite = Spr("SkillFrame");
		sm.DisableSprite = Spr("SkillDisable");
		sm.Sprites = new List<Sprite>();
		sm.Indicators = new List<Transform>();
		for (int i = 0; i < 6; i++)
		{
			sm.Sprites.Add(Spr("Skill" + i));
			Transform ind = null;
			// Skills 2 and 4 get an overlap sphere of radius 3, skill 5 gets a plain marker and
			// the rest get null, so the list index still equals the skill id.
			if (i == 2 || i == 4)
			{
				var io = Load<IndicatorOverlap>("Indicator" + i, scene, 34.5f, 0.7f, 20);
				io.Radius = 3;
				ind = io.transform;
			}
			if (i == 5)
				ind = At(Obj("Indicator5", scene).transform, 34.5f, 0.7f, 20);
			sm.Indicators.Add(ind ? Off(ind) : null);
		}
		var wall = Obj("Wall", prefabs);
		// The wall template's box is 10 wide, 3 high and 1 deep, with its base at the origin.
		Box(wall, new Vector3(0, 1.5f, 0), new Vector3(10, 3, 1));
		sm.WallPrefab = Re(sm.WallPrefab, wall.transform);

		var hm = Load<HudManager>("HudManager", scene);
		hm.GameCamera = Re(hm.GameCamera, cam);
		// The UI camera maps a screen point onto the canvas, where UI objects sit at their screen point.
		At(hm.UICamera, 640, 360, -100).orthographic = true;
		// A size of 360 is half the 720-pixel height, so with the camera at (640, 360) one unit is
		// one pixel across the 1280x720 screen.
		hm.UICamera.orthographicSize = 360;
		Load<F3DTime>("F3DTime", scene);
		canvas = Obj("Canvas", scene).transform;

		var fp = Load<FightPanel>("FightPanel", canvas, 640, 360);
		fp.TurretIcons = new TurretIcon[4];
		fp.SkillIcons = new SkillIcon[4];
		for (int i = 0; i < 4; i++)
		{
			// Turret icons run down the left side at y 560, 460, 360 and 260. Skill icons run
			// along the bottom at x 760, 880, 1000 and 1120.
			fp.TurretIcons[i] = Load<TurretIcon>("Turret" + (i + 1), fp.transform, 70, 560 - 100 * i);
			fp.TurretIcons[i].Index = i;
			fp.SkillIcons[i] = Load<SkillIcon>("Skill" + (i + 1), fp.transform, 760 + 120 * i, 70);
			fp.SkillIcons[i].Index = i;
		}
		At(fp.Hint, 640, 600);
		Off(fp.PausePanel);
		Off(fp.TutorialBuyPanel);
		Add<Button>("PauseBtn", fp.transform, 1220, 660);
		// The HUD stays off until StartLevel shows it.
		gm.Hud = Off(fp);

		var cs = Load<ChapterSelect>("ChapterSelect", canvas, 640, 360);
		gm.ChapterScreen = cs;
		At(cs.Bottom, 640, 30);
		var turretBtn = Add<Button>("TurretButton", cs.transform, 200, 100);
		Add<Button>("SkillButton", cs.transform, 400, 100);
		var startBtn = Add<Button>("StartButton", cs.transform, 1100, 100);
		// Three loadout slots each at x 560, 680 and 800, with turrets on the upper row and skills
		// on the lower one.
		cs.Turrets = Enumerable.Range(1, 3).Select(i => Add<Image>("LoadoutTurret" + i, cs.transform, 440 + 120 * i, 380)).ToArray();
		cs.Skills = Enumerable.Range(1, 3).Select(i => Add<Image>("LoadoutSkill" + i, cs.transform, 440 + 120 * i, 240)).ToArray();

		var tp = Load<TurretPanel>("TurretPanel", canvas, 640, 360);
		tp.SelectionPanel = cs;
		// The turret panel uses the chapter screen's bottom bar instead of its own.
		tp.Bottom = Re(tp.Bottom, cs.Bottom);
		tp.TurretTransforms = new List<Transform>();
		tp.TurretButtons = new List<TurretButton>();
		for (int id = 0; id < 12; id++)
		{
			string n = ((TurretType)id).ToString();
			for (int lv = 1; lv <= 3; lv++)
				tp.TurretTransforms.Add(Off(At(Obj(n + "Model" + lv, tp.transform).transform, 1050, 400)));
			// This lays out a 4-by-3 grid; for example, id 5 lands at (420 + 130, 560 - 130) =
			// (550, 430).
			var b = Load<TurretButton>(n + "Button", tp.transform, 420 + 130 * (id % 4), 560 - 130 * (id / 4));
			b.Id = id;
			Obj("Text", b.CanUnlock).AddComponent<Text>();
			tp.TurretButtons.Add(b);
		}
		tp.SelectedTurrets = new SelectedTurret[3];
		for (int i = 0; i < 3; i++)
		{
			tp.SelectedTurrets[i] = Load<SelectedTurret>("SelectedTurret" + (i + 1), tp.transform, 120, 520 - 120 * i);
			tp.SelectedTurrets[i].Index = i;
		}
		// The drag object is renamed so that commands and the tutorial can address it by a
		// distinct name.
		Off(tp.DragObject).name = "DragTurret";
		var turretClose = Add<Button>("TurretCloseBtn", tp.transform, 1220, 660);

		var sp = Load<SkillPanel>("SkillPanel", canvas, 640, 360);
		sp.SelectionPanel = cs;
		sp.Bottom = Re(sp.Bottom, cs.Bottom);
		sp.SkillTransforms = new List<Transform>();
		sp.SkillButtons = new List<SkillButton>();
		for (int i = 0; i < 6; i++)
		{
			sp.SkillTransforms.Add(Off(At(Obj("SkillModel" + i, sp.transform).transform, 1050, 400)));
			// This lays out a 3-by-2 grid; skill 4 lands at (550, 360).
			var b = Load<SkillButton>("SkillButton" + i, sp.transform, 420 + 130 * (i % 3), 500 - 140 * (i / 3));
			b.Id = i;
			sp.SkillButtons.Add(b);
		}
		sp.SelectedSkills = new SelectedSkill[3];
		for (int i = 0; i < 3; i++)
		{
			sp.SelectedSkills[i] = Load<SelectedSkill>("SelectedSkill" + (i + 1), sp.transform, 120, 520 - 120 * i);
			sp.SelectedSkills[i].Index = i;
		}
		Off(sp.DragObject).name = "DragSkill";
		Add<Button>("SkillCloseBtn", sp.transform, 1220, 660);
		// Both panels stay off until the chapter screen's buttons open them.
		cs.TurretPanel = Off(tp);
		cs.SkillPanel = Off(sp);

		var shop = Load<ShopPanel>("ShopPanel", canvas, 640, 360);
		shop.contentGo.name = "ShopContent";
		shop.contentGo.SetActive(false);
		var d = Load<Dialog>("Dialog", canvas, 640, 360);
		// Each text is moved under its own panel, which starts hidden.
		d.AlertText.transform.SetParent(Off(d.Alert), false);
		d.ConfirmText.transform.SetParent(Off(d.Confirm), false);

		var tut = Load<TutorialPanel>("TutorialPanel", canvas, 640, 360);
		// The tutorial's fields are pointed at the real HUD and menu controls, so its steps act on
		// what the player sees.
		tut.Turret2 = Re(tut.Turret2, fp.TurretIcons[1].transform);
		tut.Turret3 = Re(tut.Turret3, fp.TurretIcons[2].transform);
		tut.Skill1 = Re(tut.Skill1, fp.SkillIcons[0].transform);
		tut.Skill2 = Re(tut.Skill2, fp.SkillIcons[1].transform);
		tut.TurretButton = Re(tut.TurretButton, turretBtn.transform);
		tut.CrystalButton = Re(tut.CrystalButton, tp.TurretButtons[3].transform);
		tut.SecondTurretDropArea = Re(tut.SecondTurretDropArea, tp.SelectedTurrets[1].transform);
		tut.TurretPanelCloseBtn = Re(tut.TurretPanelCloseBtn, turretClose.transform);
		tut.StartLevelBtn = Re(tut.StartLevelBtn, startBtn.transform);
		tut.DragTurret = Re(tut.DragTurret, tp.DragObject.transform);
		// Arrow spots, local to the panel: beside or above the control each step points at.
		Vector3 Beside(Component c, float x, float y) => c.transform.position - tut.transform.position + new Vector3(x, y, 0);
		// For example, skill icon 1 at (760, 70) minus the panel at (640, 360), plus (0, 90),
		// gives (120, -200).
		tut.Skill1Pos = Beside(fp.SkillIcons[0], 0, 90);
		tut.Turret2Pos = Beside(fp.TurretIcons[1], 90, 0);
		tut.Turret3Pos = Beside(fp.TurretIcons[2], 90, 0);
		tut.UpgradeTurretPos = Beside(turretBtn, 0, 90);
		tut.TurretClosePos = Beside(turretClose, 0, -90);
		tut.StartLevelPos = Beside(startBtn, 0, 90);
		Off(tut.Dialog).name = "TutorialDialog";
		tut.Hint.name = "TutorialHint";
		tut.Hint.transform.SetParent(tut.Dialog, false);
		tut.Top.name = "TutorialTop";
		tut.Bottom.name = "TutorialBottom";
		Off(tut.Arrow).gameObject.AddComponent<UIFollowTarget>();
		Off(tut.Hand).gameObject.AddComponent<Animator>();
		Off(tut.Main).gameObject.AddComponent<Image>();
		Load<TutorialManager>("TutorialManager", scene).Panel = tut;

		// Everything is wired at this point, so the scene is activated and run for one frame.
		scene.gameObject.SetActive(true);
		Engine.Step(Dt);
	}

	public static void BuildExport()
	{
		Engine.Reset();
		var ex = Engine.Load<ExportTexture>("Exporter");
		var cam = ex.renderCamera;
		cam.name = "RenderCamera";
		// The exporter's camera renders into a 64x48 target. The three objects are placed 5 units
		// along z.
		cam.targetTexture = new RenderTexture(64, 48, 24);
		cam.backgroundColor = new Color(0.2f, 0.4f, 0.8f, 1);
		ex.objects = new[] { "Machinegun", "Cannon", "Crossbow" }.Select(n => At(new GameObject(n).transform, 0, 0, 5)).ToArray();
	}
}
