/*
 * Holds the game-wide services, each created on first use. Reading Player first loads the config
 * and the upgrade and safe tables. It then restores the saved player from PlayerPrefs or makes a
 * new one.
 */
using System;
using UnityEngine;

public class GameContext : Singleton<GameContext>
{
    public UI ui;
    public MatchController mc;
    public MatchController.MatchType matchType;

    private Player player;
    private Network network;
    private Config config;
    private GAWrapper ga;
    private GameLoader gameLoader;

    // The saved player when there is one, else a new player from the card data.
    public Player Player
    {
        get
        {
            if (player == null)
            {
                LoadConfig();
                string saved = PlayerPrefs.GetString(Player.SAVE_KEY, string.Empty);
                // An empty or missing save gives a new player.
                player = string.IsNullOrEmpty(saved) ? new Player() : new Player(new JSONObject(saved));
            }
            return player;
        }
    }

    public Network Network
    {
        get
        {
            if (network == null)
            {
                network = new Network();
            }
            return network;
        }
    }

    public Config Config
    {
        get
        {
            // Loading runs at most once, however often Config is read.
            LoadConfig();
            return config;
        }
    }

    public GAWrapper GA
    {
        get
        {
            if (ga == null)
            {
                ga = new GAWrapper();
            }
            return ga;
        }
    }

    public GameLoader GameLoader
    {
        get
        {
            if (gameLoader == null)
            {
                gameLoader = new GameLoader();
            }
            return gameLoader;
        }
    }

    // Current time in whole seconds (Unix).
    public int Time
    {
        // The Unix seconds value is cast down to int.
        get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }

    // The config and the data tables that rest on it, once.
    private void LoadConfig()
    {
        if (config != null)
        {
            return;
        }
        // config is set before the tables are parsed, so a table that reads Config here gets it
        // without starting another load.
        config = new Config();
        UpgradeUtils.ParseUpgradeTable();
        SafeUtils.ParseDropTable();
        SafeUtils.FillPrices();
    }

    public string GetUserCode()
    {
        // Network is created here if it doesn't exist yet.
        return Network.GetCredentials().userid;
    }
}
