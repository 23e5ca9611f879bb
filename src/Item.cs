/*
 * Plain data types for the game: elements with a group id and a list of combinations, groups
 * listing their element ids, market items and episodes with display text and images, and enums for
 * entity kinds and screen modes.
 */
using UnityEngine;
using System.Collections.Generic;

enum Entity {
	MarketItem = 0,
	Episode = 1,
	Element = 2,
	Group = 3,
}
struct Element {
	public int id;
	public byte gr_id;
	public string image;
	public string name;
	public string description;
	public List<Combination> combos;
}
struct Group {
	public byte id;
	public int[] elements_id;
	public string image;
	public string name;
}
struct Combination {
	public int el_id;
	public int res_id;
}
struct MarketItem {
	public int id;
	public string image;
	public string name;
	public string description;
	public string price;
}

struct Episode {
	public int id;
	public string image;
	public string name;
	public string description;
}
public enum Mode {
	MarketScreen = 0,
	MenuScreen = 1,
	HelpScreen = 2,
	History = 3,
	GroupSelectScreen = 4,
	OpenedLeftGroup = 5,
	OpenedRightGroup = 6,
	OpenedAllGroups = 7,
	ElementCreating = 8,
	ElementCreated = 9,
}
