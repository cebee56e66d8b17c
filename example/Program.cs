// The start: does Unity's part for this game. It builds and starts the scene, then reads typed
// commands until quit or the input's end, each doing what a button, the stick or a key does, and
// prints what the screen shows after each.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Program
{
	/// <summary>
	/// One frame is 1/30 s of unscaled time, so wait S runs S times 30 frames: wait 1.5 gives 45
	/// frames. Engine.Frame multiplies each step by Time.timeScale, so game time may advance less.
	/// </summary>
	private const float frame_time = 1 / 30f;

	public static void Main ()
	{
		// The scene must be built and started before Command or Screen reads
		// MainController.Instance.
		Scene.Start ();
		Console.WriteLine (Screen ());
		string line;
		// The loop ends at the end of input or at quit, even when quit has spaces around it.
		while ((line = Console.ReadLine ()) != null && line.Trim () != "quit") {
			Console.WriteLine ("> " + line);
			// Only parse and index errors are reported and skipped: move 1 fails on xy[1], and
			// wait with no number fails on words[1]. Any other exception propagates out of Main.
			try {
				Command (line);
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException) {
				Console.WriteLine ("bad command: " + line);
			}
			// The screen is printed after every line, including bad and unknown commands.
			Console.WriteLine (Screen ());
		}
	}

	/// <summary>
	/// play, move X Y, jump, wait S, pause, resume, menu, skins, skin N, coins, back, name TEXT, shot.
	/// </summary>
	public static void Command (string line)
	{
		// At most two parts are made: the command word and the rest, so name keeps the spaces in
		// its text.
		string[] words = line.Trim ().Split (' ', 2);
		UIController ui = MainController.Instance.ui;
		switch (words [0]) {
		case "play":
			ui.PlayButton ();
			break;
		case "move":
			string[] xy = words [1].Split (' ', StringSplitOptions.RemoveEmptyEntries);
			// The axes keep these values across frames until the next move or a stick reset, and
			// move runs no frame itself.
			CrossPlatformInputManager.SetAxis ("Horizontal", float.Parse (xy [0], CultureInfo.InvariantCulture));
			CrossPlatformInputManager.SetAxis ("Vertical", float.Parse (xy [1], CultureInfo.InvariantCulture));
			break;
		case "jump":
			// SetButtonDown marks Time.frame + 1, and Engine.Frame raises Time.frame first, so
			// Jump reads down during exactly this one frame.
			CrossPlatformInputManager.SetButtonDown ("Jump");
			Engine.Frame (frame_time);
			break;
		case "wait":
			// Rounding turns wait 0.5 into 15 frames and wait 0.01 into none, and a negative time
			// runs no frame.
			for (int i = (int)Math.Round (float.Parse (words [1], CultureInfo.InvariantCulture) * 30); i > 0; i--)
				Engine.Frame (frame_time);
			break;
		case "pause":
			ui.pause.SetActive (true);
			break;
		case "resume":
			ui.pause.SetActive (false);
			break;
		case "menu":
			ui.ButtonMenu ();
			break;
		case "skins":
			ui.ShowSkins ();
			break;
		case "skin":
			ui.ButtonSelectSkin (int.Parse (words [1]));
			break;
		case "coins":
			ui.AddCoin ();
			break;
		case "back":
			ui.BackSkin ();
			break;
		case "name":
			// A bare name enters an empty text.
			ui.input_field_name.text = words.Length > 1 ? words [1] : "";
			ui.EnterName ();
			break;
		case "shot":
			// Like jump, Tab is down only during the single frame run next.
			Input.SetKeyDown (KeyCode.Tab);
			Engine.Frame (frame_time);
			break;
		default:
			Console.WriteLine ("unknown command: " + line);
			break;
		}
	}

	public static string Screen ()
	{
		MainController main = MainController.Instance;
		UIController ui = main.ui;
		StringBuilder screen = new StringBuilder ();
		// Result and skins are built as children of menu, so activeInHierarchy shows them only
		// while the menu is active too.
		if (ui.menu.activeInHierarchy)
			screen.AppendLine ("[menu] name: " + ui.input_field_name.text + "  coins: " + ui.coin_main_text.text + "  skin: " + ui.skin_selected_image.sprite.name);
		if (ui.result.activeInHierarchy)
			screen.AppendLine ("[result] best mass: " + ui.max_mass.text + "  eaten mass: " + ui.sum_mass.text + "  bots eaten: " + ui.eat_bot.text + "  time: " + ui.time_game.text);
		if (ui.skins.activeInHierarchy)
			screen.AppendLine ("[skins] coins: " + ui.coin_skin_text.text + "  "
				+ string.Join ("  ", ui.skin_blank_list.Select ((blank, i) => i + ": " + blank.Find ("b_button/t_text").GetComponent<Text> ().text)));
		if (ui.pause.activeInHierarchy)
			screen.AppendLine ("[pause]");
		if (main.is_game) {
			screen.AppendLine ("[round] " + ui.score_text.text + "  time: " + main.stat_time_game.ToString ("F1", CultureInfo.InvariantCulture)
				+ " s  jump button: " + (ui.jump_button.activeSelf ? "shown" : "hidden") + "  camera: " + main.camera.transform.position);
			foreach (Player part in main.player_part)
				screen.AppendLine ("  cell: mass " + part.mass.Value + " at " + part.transform.position + "  " + part.sprite_renderer.sprite.name);
			// Each bot entry is the total mass of that bot's parts, and only active food is
			// counted.
			screen.AppendLine ("  bots: " + string.Join (" ", main.bot_parts.Select (parts => parts.Sum (part => part.mass.Value)))
				+ "  food: " + main.spawn.food_list.Count (f => f.Active));
		}
		// TrimEnd drops the last line break, and nothing shown gives an empty string.
		return screen.ToString ().TrimEnd ();
	}
}
