/*
 * Builds and runs the level editor's menus, each named by a string such as "Terrain", "Visuals",
 * "Exit" or "RightClick". EditMenuInit creates the EditMenuItem rows for a menu name. It gets each
 * row's position from EditMenuXPos and EditMenuYPos, its arrow flag from EditMenuArrows and its
 * text from EditMenuString, and picks each row's colors itself. UpdateEditMenu runs once per
 * frame: it rebuilds the rows when the menu name changes and moves the highlighted index under the
 * mouse. It then refreshes every row's text and arrows from the current editor state and, for
 * "Visuals", scrolls the list. The methods share currenteditmenu, editmenuitems, editmenu (the
 * highlighted index) and PauseMenu.menuscroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace kitty {
    public partial class Main : Game {
        /// <summary>
        /// When the SecretMenu cheat is active, shifts the title right by 140 and up by 50;
        /// otherwise returns no offset.
        /// </summary>
        Vector2 GetTitleOffset() {
            if (Cheats.Active(Cheat.SecretMenu)) {
                return new Vector2(140, -50);
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// Same idea as GetTitleOffset, with a shift of (190, -30) for the menu body when the
        /// SecretMenu cheat is active.
        /// </summary>
        Vector2 GetMenuOffset() {
            if (Cheats.Active(Cheat.SecretMenu)) {
                return new Vector2(190, -30);
            }
            return Vector2.Zero;
        }

        /// <summary>
        /// Per-frame driver for the menu named menuname. Hover and click results go into editmenu
        /// and each row's Update, and text and arrows are recomputed every frame, so labels follow
        /// option changes at once.
        /// </summary>
        void UpdateEditMenu(string menuname) {
            // This happens when the next mode is not the same edit menu mode, prevents some weird bugs
            if (Main.gamemode != Main.nextmode) {
                return;
            }

            // Initialize menu if it changed
            if (currenteditmenu != menuname) {
                // The rows are rebuilt only when the name differs from the last one, so calling
                // this again with the same name keeps the existing rows and their scrolled
                // rectangles.
                currenteditmenu = menuname;
                EditMenuInit(menuname);
            }

            // Update each edit menu item
            float foundPoint = 0;
            float minY = 10000;
            float maxY = 0;
            foreach (EditMenuItem em in editmenuitems) {
                // Zero means no click this frame; it changes only for the row under the mouse.
                short selected = 0;
                // Rows with a negative index, such as the title rows of the dialog menus, can
                // never be hovered or clicked, and hovering is ignored while text is being typed.
                if (input.mouseactive &&
                    em.index >= 0 &&
                    em.intersectionrect.Contains(input.MouseX(), input.MouseY()) &&
                    !input.enteringstring) {
                    editmenu = em.index;
                    selected = input.LeftClick(this);
                }
                // While a name or author is being typed on the Info menu, rows are drawn with the
                // pink flame style, their arrows are not refreshed, and they add nothing to the
                // scroll bounds.
                if (menuname == "Info" && input.enteringstring) {
                    em.Update(editmenu, selected, input, EditMenuString(em.index, menuname), true, Color.Pink, AppearEffect.Point, FontEffect.Flame);
                } else {
                    // Arrows are recomputed each frame because some depend on current values, e.g.
                    // the Enemies drop amount row loses its arrows when its text ends in "---".
                    em.arrows = EditMenuArrows(em.index, menuname);
                    em.Update(editmenu, selected, input, EditMenuString(em.index, menuname));
                    if (em.active) {
                        // If several rows were active, the last one in the list decides the scroll
                        // target.
                        foundPoint = em.intersectionrect.Center.Y;
                    }
                    if (em.intersectionrect.Center.Y < minY) {
                        minY = em.intersectionrect.Center.Y;
                    }
                    if (em.intersectionrect.Center.Y > maxY) {
                        maxY = em.intersectionrect.Center.Y;
                    }
                }
            }

            // Scroll blocks if necessary
            if (menuname == "Visuals") {
                float dy = 0;
                int allowable = 100;
                if (!input.mouseactive) {
                    // With keyboard control the band narrows to ±30, so the selected row is kept
                    // closer to the middle.
                    allowable = 30;
                }
                float marginpoint = MathHelper.Clamp(foundPoint, Main.screenheight / 2 - allowable, Main.screenheight / 2 + allowable);
                dy = (foundPoint - marginpoint) / 10;
                // Differences under one pixel per frame are raised to a full ±1 step so the list
                // still reaches the band; inside the band dy is 0 and Math.Sign keeps it 0.
                if (Math.Abs(dy) < 1) {
                    dy = Math.Sign(dy);
                }
                // Stops downward scrolling once the top row is already below middle - 130, and
                // upward scrolling once the bottom row is above middle + 130, so the list cannot
                // run past its ends.
                if (minY > Main.screenheight / 2 - 130 && dy < 0) {
                    dy = 0;
                }
                if (maxY < Main.screenheight / 2 + 130 && dy > 0) {
                    dy = 0;
                }
                // The same whole-pixel amount is applied to menuscroll and to every hit rectangle,
                // so mouse hit-testing stays aligned with the scrolled rows.
                int round = (int)Math.Round(dy);
                PauseMenu.menuscroll.Y -= round;
                foreach (EditMenuItem em in editmenuitems) {
                    em.intersectionrect.Y -= round;
                }
            }
        }

        // Initializes an edit menu
        void EditMenuInit(string identifier) {
            // Only the Visuals menu scrolls, so its scroll is reset to the top whenever that menu
            // is opened.
            if (identifier == "Visuals") {
                PauseMenu.menuscroll = Vector2.Zero;
            }

            Sound.Play("menuselect");
            // Clears font string layers 2 and 1 before new rows are created; the Visuals rows
            // below draw on layer 1.
            font.EraseStrings(2);
            font.EraseStrings(1);
            editmenuitems = new List<EditMenuItem>();
            // Default colors used by most plain option rows: a grey-blue background with white
            // text.
            Color unselectedColor = new Color(100, 100, 130), selectedColor = Color.White;

            if (identifier == "Terrain" ||
                identifier == "Enemies" ||
                identifier == "Features" ||
                identifier == "Info" ||
                identifier == "Weather") {
                // option options, and also 5 extra ellipsis items
                for (int i = 0; i < editoptionslength[(int)edittype] + 5; i++) {
                    Color itemColor, fontColor;
                    if (i == 0) {
                        itemColor = new Color(50, 120, 120);
                        fontColor = new Color(100, 255, 255);
                    } else if (i <= editoptionslength[(int)edittype]) {
                        itemColor = unselectedColor;
                        fontColor = selectedColor;
                    } else {
                        itemColor = new Color(130, 130, 100);
                        fontColor = selectedColor;
                    }
                    new EditMenuItem(0, i, EditMenuString(i, identifier), 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font);
                }
            }
            if (identifier == "Visuals") {
                // One row per entry of visualoptions; disabled options get red colors. Alpha 200
                // makes the row backgrounds partly see-through, and the rows use the outline font
                // effect on layer 1.
                for (int i = 0; i < visualoptions.Length; i++) {
                    string s = EditMenuString(i, identifier);
                    Color itemColor, fontColor;
                    if (IsVisualOptionDisabled(i)) {
                        itemColor = Color.DarkRed;
                        fontColor = Color.Red;
                    } else {
                        itemColor = Color.Gray;
                        fontColor = Color.White;
                    }
                    itemColor.A = 200;
                    EditMenuItem em = new EditMenuItem(0, i, s, 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font, FontEffect.Outline);
                    em.fontlayer = 1;
                }
            }
            if (identifier == "Colors") {
                // Three rows sharing a grey background, with reddish, greenish and bluish text for
                // indices 0, 1 and 2.
                Color itemColor = Color.Gray, fontColor;
                for (int i = 0; i < 3; i++) {
                    if (i == 0) {
                        fontColor = new Color(255, 150, 150);
                    } else if (i == 1) {
                        fontColor = new Color(150, 255, 150);
                    } else {
                        fontColor = new Color(150, 200, 255);
                    }
                    new EditMenuItem(0, i, EditMenuString(i, identifier), 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font);
                }
            }
            if (identifier == "Goals") {
                Color itemColor = unselectedColor, fontColor = selectedColor;
                for (int i = 0; i < 3; i++) {
                    new EditMenuItem(0, i, EditMenuString(i, identifier), 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font);
                }
            }
            if (identifier == "Randomize") {
                // One row per terrain type, plus a final yellow row at index numterraintypes that
                // EditMenuString labels "Exit".
                for (int i = 0; i < this.numterraintypes + 1; i++) {
                    Color itemColor, fontColor;
                    if (i == this.numterraintypes) {
                        itemColor = new Color(120, 120, 50);
                        fontColor = new Color(255, 255, 100);
                    } else {
                        itemColor = unselectedColor;
                        fontColor = selectedColor;
                    }
                    new EditMenuItem(0, i, EditMenuString(i, identifier), 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font);
                }
            }
            // Small dialog menus. Index -1 is a title row, red for Exit and AltF4 and yellow for
            // the block pickers, followed by two choices, or four for PortalBlock. EditMenuString
            // reads strings[i + 1] so the -1 title maps to element 0.
            if (identifier == "Exit" || identifier == "AltF4" || identifier == "MetalBlock" || identifier == "PortalBlock") {
                int i_count = 2;
                if (identifier == "PortalBlock") {
                    i_count = 4;
                }
                for (int i = -1; i < i_count; i++) {
                    Color itemColor, fontColor;
                    if (i == -1) {
                        if (identifier != "MetalBlock" && identifier != "PortalBlock") {
                            itemColor = new Color(255, 100, 100);
                            fontColor = new Color(255, 100, 100);
                        } else {
                            itemColor = new Color(255, 255, 100);
                            fontColor = new Color(255, 255, 100);
                        }
                    } else {
                        fontColor = selectedColor;
                        itemColor = unselectedColor;
                    }
                    new EditMenuItem(0, i, EditMenuString(i, identifier), 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font);
                }
            }
            if (identifier == "PlatformType") {
                // Same dialog layout: a yellow title at -1 followed by three platform choices.
                for (int i = -1; i < 3; i++) {
                    Color itemColor, fontColor;
                    if (i == -1) {
                        itemColor = new Color(255, 255, 100);
                        fontColor = new Color(255, 255, 100);
                    } else {
                        fontColor = selectedColor;
                        itemColor = unselectedColor;
                    }
                    new EditMenuItem(0, i, EditMenuString(i, identifier), 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font);
                }
            }
            if (identifier == "TestSelect") {
                // Five plain rows, the four test modes and "Back".
                int i_count = 5;
                for (int i = 0; i < i_count; i++) {
                    Color itemColor, fontColor;
                    fontColor = selectedColor;
                    itemColor = unselectedColor;
                    new EditMenuItem(0, i, EditMenuString(i, identifier), 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font);
                }
            }
            if (identifier == "RightClick") {
                // Three rows placed over the rightclickmenu rectangle. Each hit rectangle is
                // clipped to that rectangle, so clicks outside the popup never select a row.
                for (int i = 0; i < 3; i++) {
                    Color itemColor, fontColor;
                    fontColor = selectedColor;
                    itemColor = unselectedColor;
                    EditMenuItem em = new EditMenuItem(0, i, EditMenuString(i, identifier), EditMenuXPos(i, identifier), EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font);
                    em.intersectionrect = Rectangle.Intersect(em.intersectionrect, this.rightclickmenu);
                }
            }
            // The row count comes from the first dimension of hardoptionstrings. Backgrounds are
            // transparent black and the text is outlined.
            if (identifier == "HardModeG") {
                int i_count = 5;
                if (identifier == "HardModeG") {
                    i_count = this.hardoptionstrings.GetLength(0);
                }
                for (int i = 0; i < i_count; i++) {
                    string s = EditMenuString(i, identifier);
                    Color itemColor, fontColor;
                    fontColor = selectedColor;
                    if (identifier == "HardModeG") {
                        itemColor = Color.TransparentBlack;
                    } else if (identifier == "HardModeG") {
                        itemColor = unselectedColor;
                        fontColor = selectedColor;
                    } else {
                        itemColor = unselectedColor;
                    }
                    new EditMenuItem(0, i, s, 0, EditMenuYPos(i, identifier), EditMenuArrows(i, identifier), itemColor, fontColor, font, FontEffect.Outline);
                }
            }
        }

        // Specifies X positions for each item (default of 0)
        int EditMenuXPos(int i, string identifier) {
            if (identifier == "RightClick") {
                return (rightclickmenu.X + rightclickmenu.Width / 2) - (Main.screenwidth / 2);
            }

            return 0;
        }

        // Specifies Y positions for each item
        int EditMenuYPos(int i, string identifier) {
            if (identifier == "Terrain" || identifier == "Enemies" || identifier == "Features" || identifier == "Info" || identifier == "Weather") {
                // Places rows 26 apart starting at -126 and adds a gap after the header and again
                // before the trailing rows. With n = 4 the gap is 20: row 0 at -126, row 1 at -80,
                // row 5 at 44. Larger n shrinks the gap and can make it negative, e.g. -6 for n =
                // 6.
                int ellipsisOffset = 20 - ((editoptionslength[(int)edittype] - 4) * 13);
                int y = -126 + (26 * i);
                if (i > 0) {
                    y += ellipsisOffset;
                }
                if (i > editoptionslength[(int)edittype]) {
                    y += ellipsisOffset;
                }
                // With six options the option rows are also compressed. Row 3 goes from -54 to
                // (int)(-45.9) = -45 (the cast truncates toward zero), then -50.
                if (editoptionslength[(int)edittype] == 6 && i > 0 && i <= editoptionslength[(int)edittype]) {
                    y = (int)(y * 0.85f);
                    y -= 5;
                }
                return y;
            }

            if (identifier == "Visuals") {
                // Shifts each index by one, wrapping within visualoptions2.Length, so the last
                // option takes slot 0 at the top. Each slot sits 24 apart plus 15 per unit of
                // visualoptionsoffset, e.g. index 0 goes to slot 1 at -101 + 15 *
                // visualoptionsoffset[1].
                i = (i + 1) % visualoptions2.Length;
                return -125 + (i * 24) + ((this.visualoptionsoffset[i]) * 15);
            }
            if (identifier == "Colors") {
                // Colors and Goals both place three rows at -30, 0 and 30.
                return -30 + (30 * i);
            }
            if (identifier == "Goals") {
                return -30 + (30 * i);
            }
            if (identifier == "Randomize") {
                int itemcount = numterraintypes + 1;
                int itemspacing = 26;
                // Centers the list on zero. With five rows (four terrain types plus Exit), row 0
                // sits at -52, row 2 at 0 and row 4 at 52.
                return (int)((i - ((itemcount - 1f) / 2f)) * itemspacing);
            }
            if (identifier == "Exit" || identifier == "AltF4") {
                // Here -41 + 15 + 26 is 0, so the -1 title sits at -26 and the two choices at 0
                // and 26.
                return -41 + (i * 26) + 15 + 26;
            }
            if (identifier == "TestSelect") {
                // Rows at -52 + 26i, with rows 0 and 1 pulled up 10 and row 4 pushed down 10,
                // giving -62, -36, 0, 26, 62: the two normal choices, the two hard choices and
                // Back appear as separate groups.
                int offset = -67 + (i * 26) + 15;
                if (i < 2) {
                    offset -= 10;
                }
                if (i > 3) {
                    offset += 10;
                }
                return offset;
            }
            if (identifier == "MetalBlock") {
                return -41 + (i * 26) + 15 + 26;
            }
            if (identifier == "PortalBlock") {
                // The PortalBlock list runs from -52 for the title to 52 for the fourth choice,
                // centered on zero.
                return -41 + (i * 26) + 15;
            }
            if (identifier == "PlatformType") {
                // Shifted up 13 so the title and three choices sit at -39, -13, 13 and 39,
                // centered on zero.
                return -41 + (i * 26) + 15 + 26 - 13;
            }
            if (identifier == "HardModeG") {
                // Centered the same way as Randomize, using the row count from hardoptionstrings.
                int itemcount = 5;
                if (identifier == "HardModeG") {
                    itemcount = this.hardoptionstrings.GetLength(0);
                }
                int itemspacing = 26;
                return (int)((i - ((itemcount - 1f) / 2f)) * itemspacing);
            }

            if (identifier == "RightClick") {
                // Rows 32 apart, with the first one 32 above the popup's vertical center and the
                // third 32 below it.
                return (rightclickmenu.Y + rightclickmenu.Height / 2) - (Main.screenheight / 2) + (i * 32) - 32;
            }

            return 0;
        }

        /// <summary>
        /// Returns true for rows that get arrows; any identifier and index pair not listed falls
        /// through to false.
        /// </summary>
        bool EditMenuArrows(int i, string identifier) {
            // Does the menu have arrows yes or no
            if (identifier == "Terrain") {
                switch (i) {
                    case 0:
                    case 1:
                    case 2:
                    case 6: {
                        return true;
                    }
                }
            }
            if (identifier == "Enemies") {
                // The drop amount row gets arrows only while its text ends in '%', so a "None"
                // drop showing "---" has none, while Supernova's fixed "100%" still does. Rows 0
                // and 2 to 7 otherwise get arrows; row 1, the enemy name, does not.
                if (i == 3) {
                    string s = EditMenuString(i, identifier);
                    if (s[s.Length - 1] != '%') {
                        return false;
                    }
                }
                if (i <= 7 && i != 1) {
                    return true;
                }
            }
            if (identifier == "Features") {
                switch (i) {
                    case 0:
                    case 7: {
                        return true;
                    }
                }
            }
            if (identifier == "Weather") {
                switch (i) {
                    case 0:
                    case 3:
                    case 4:
                    case 5:
                    case 6: {
                        return true;
                    }
                }
            }
            if (identifier == "Visuals") {
                // The last Visuals option keeps its arrows whenever settinghardbg is set, because
                // this check runs before the disabled test below.
                if (i == visualoptions.Length - 1) {
                    if (Main.settinghardbg) {
                        return true;
                    }
                }
                if (this.IsVisualOptionDisabled(i)) {
                    return false;
                }
                switch (i) {
                    case 0:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 12:
                    case 13:
                    case 14:
                    case 18:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26: {
                        return true;
                    }
                }
            }
            if (identifier == "Info") {
                switch (i) {
                    case 0:
                    case 3:
                    case 6: {
                        return true;
                    }
                }
            }
            if (identifier == "Colors") {
                return true;
            }
            if (identifier == "Goals") {
                return true;
            }
            if (identifier == "HardModeG") {
                // Every hard mode row except the last gets arrows.
                if (i < hardoptionstrings.GetLength(0) - 1) {
                    return true;
                }
            }

            return false;
        }

        // Returns the strings in edit menu options
        string EditMenuString(int i, string identifier) {
            string s = "";
            if (identifier == "Terrain") {
                // Indices above 8 all read "Exit", so the trailing rows end the list.
                if (i == 0) {
                    s = "Terrain Editing";
                } else if (i == 1) {
                    s = "Type: " + groundmodestrings[groundmode];
                } else if (i == 2) {
                    s = createland ? "Create Land" : "Erase Land";
                } else if (i == 3) {
                    s = "Resize Level";
                } else if (i == 4) {
                    s = "Player Spawn Point";
                } else if (i == 5) {
                    s = "Hard Mode Options";
                } else if (i == 6) {
                    s = "Grid: " + gridsizestrings[gridsize];
                } else if (i == 7) {
                    s = "Save";
                } else if (i == 8) {
                    s = "Test";
                } else {
                    s = "Exit";
                }

            } else if (identifier == "Enemies") {
                if (i == 0) {
                    s = "Enemy Placement";
                } else if (i == 1) {
                    // The name comes from the enemy type of the selected entry editmenuoptions[0].
                    // A non-empty subtype name is put in front, and versions 1 and 2 add a Greek
                    // letter suffix.
                    s = EnemyNames[enemytypes[editmenuoptions[0]]];
                    if (EnemyNames2[enemytypes[editmenuoptions[0]], enemysubtypes[editmenuoptions[0]]] != "") {
                        s = EnemyNames2[enemytypes[editmenuoptions[0]], enemysubtypes[editmenuoptions[0]]] + " " + s;
                    }
                    if (currentlyselected.version == 1) {
                        s += "-" + Font.Greek(1);
                    }
                    if (currentlyselected.version == 2) {
                        s += "-" + Font.Greek(2);
                    }
                } else if (i == 2) {
                    string droptype = "";
                    // Drop codes: -1 is None, 0 Health, 1 Ammo, and 2 and up index weapondroplist
                    // after subtracting 2, so code 3 shows weapondroplist[1]; a code past the
                    // list's end shows "Health".
                    if (editmenuoptions[1] == -1) {
                        droptype = "None";
                    } else if (editmenuoptions[1] == 0) {
                        droptype = "Health";
                    } else if (editmenuoptions[1] == 1) {
                        droptype = "Ammo";
                    } else if (editmenuoptions[1] - 2 < currentlyselected.weapondroplist.Length) {
                        droptype = GetWeaponName(currentlyselected.weapondroplist[editmenuoptions[1] - 2]);
                    } else {
                        droptype = "Health";
                    }
                    s = "Drop: " + droptype;
                } else if (i == 3) {
                    string currentdrop = "";
                    if (editmenuoptions[1] >= 2 && editmenuoptions[1] - 2 < currentlyselected.weapondroplist.Length) {
                        currentdrop = GetWeaponName(currentlyselected.weapondroplist[editmenuoptions[1] - 2]);
                    }
                    if (currentdrop == "Supernova") {
                        s = "Drop amount: 100%";
                    } else if (editmenuoptions[1] == -1) {
                        s = "Drop amount: ---";
                    } else {
                        // The amount is (value * 10 + 10) percent, e.g. editmenuoptions[2] = 4
                        // gives "50%".
                        s = "Drop amount: " + (((editmenuoptions[2]) * 10) + 10).ToString() + "%";
                    }
                } else if (i == 4) {
                    // Any value other than 0, 1 or 2 leaves this label empty.
                    if (editmenuoptions[3] == 0) {
                        s = "Type: Optional";
                    } else if (editmenuoptions[3] == 1) {
                        s = "Type: Target";
                    } else if (editmenuoptions[3] == 2) {
                        s = "Type: Unkillable";
                    }
                } else if (i == 5) {
                    s = currentlyselected.GetOptionStrings()[editmenuoptions[4]];
                } else if (i == 6) {
                    s = currentlyselected.GetUpgradeStrings()[editmenuoptions[5]];
                    // An empty upgrade string is shown as "---" rather than a blank "Hard Mode: "
                    // label.
                    if (s == "") {
                        s = "---";
                    } else {
                        s = "Hard Mode: " + s;
                    }
                } else if (i == 7) {
                    s = "Grid: " + gridsizestrings[gridsize];
                } else if (i == 8) {
                    s = "Save";
                } else if (i == 9) {
                    s = "Test";
                } else {
                    s = "Exit";
                }

            } else if (identifier == "Features") {
                if (i == 0) {
                    s = "Object Placement";
                } else if (i == 1) {
                    s = "Metal Blocks";
                } else if (i == 2) {
                    s = "Spikes";
                } else if (i == 3) {
                    s = "Barriers";
                } else if (i == 4) {
                    s = "Acid";
                } else if (i == 5) {
                    s = "Platforms";
                } else if (i == 6) {
                    s = "Enemy Portals";
                } else if (i == 7) {
                    s = "Grid: " + gridsizestrings[gridsize];
                } else if (i == 8) {
                    s = "Save";
                } else if (i == 9) {
                    s = "Test";
                } else {
                    s = "Exit";
                }

            } else if (identifier == "Weather") {
                // Shows the first weather entry, or None when the list is empty.
                WeatherEffect w = WeatherEffect.None;
                if (weather.Count() > 0) {
                    w = weather[0].w;
                }
                string weatherstring = GetWeatherName(w);
                if (i == 0) {
                    s = "Environment";
                } else if (i == 1) {
                    s = "Graphic Options";
                } else if (i == 2) {
                    s = "Water/Lava";
                } else if (i == 3) {
                    // The floor and ceiling count as on whenever screenbottomthreshold is
                    // positive.
                    string onoroff = screenbottomthreshold > 0 ? "On" : "Off";
                    s = "Floor and Ceiling: " + onoroff;
                } else if (i == 4) {
                    s = "Weather: " + weatherstring;
                } else if (i == 5) {
                    s = "Camera: ";
                    if (Main.camerafocustype == CameraFocusType.Top) {
                        s += "Focus on top";
                    }
                    if (Main.camerafocustype == CameraFocusType.Bottom) {
                        s += "Focus on bottom";
                    }
                    if (Main.camerafocustype == CameraFocusType.Normal) {
                        s += "Normal (recommended)";
                    }
                } else if (i == 6) {
                    s = "Grid: " + gridsizestrings[gridsize];
                } else if (i == 7) {
                    s = "Save";
                } else if (i == 8) {
                    s = "Test";
                } else {
                    s = "Exit";
                }

            } else if (identifier == "Visuals" || identifier == "Colors") {
                s = visualoptions2[i];

            } else if (identifier == "Info") {
                string songname = "-";
                // A negative musictype shows "-"; otherwise the variant number is used as a
                // 1-based index, hence the - 1.
                if (musictype >= 0) {
                    songname = Sound.musicnames[Sound.musicchoicesmain[musictype], Sound.musicchoicesvars[musictype] - 1];
                }
                string[] strings = { "Info", "Name: " + levelname, "Author: " + levelauthor, "Music: " + songname, "Set Challenges", "Set Starting Weapons", "Grid: " + gridsizestrings[gridsize], "Save", "Test", "Exit" };
                string before = "", after = "";
                // While the name or author row is being edited and is highlighted, it is wrapped
                // in markers. The trailing marker switches between "_" and the \x007F character as
                // cursorflash crosses 0.5, which makes the cursor blink.
                if (i == 1 || i == 2) {
                    if (input.enteringstring && i == editmenu) {
                        before = " ";
                        after = " ";
                        if (input.cursorflash <= 0.5f) {
                            before = "" + '\x007F';
                            after = "_";
                        } else {
                            before = "" + '\x007F';
                            after = "" + '\x007F';
                        }
                    }
                }
                // A negative index returns "test" instead of reading before the start of the
                // array.
                if (i < 0) {
                    s = "test";
                } else {
                    s = before + strings[i] + after;
                }

            } else if (identifier == "Exit") {
                string[] strings = { "Quit without saving?", "Yes", "No" };
                s = strings[i + 1];

            } else if (identifier == "Randomize") {
                if (i == numterraintypes) {
                    s = "Exit";
                } else {
                    s = GetTerrainName((TerrainType)i);
                }

            } else if (identifier == "AltF4") {
                string[] strings = { "Exit the game?", "Yes", "No" };
                s = strings[i + 1];

            } else if (identifier == "TestSelect") {
                string[] strings = { "Normal - Boki", "Normal - Savant", "Hard - Boki", "Hard - Savant", "Back" };
                s = strings[i];

            } else if (identifier == "MetalBlock") {
                string[] strings = { "Select Block Type", "Solid (indestructible)", "Crystal (can be broken)" };
                s = strings[i + 1];

            } else if (identifier == "PortalBlock") {
                string[] strings = { "Select Portal Type", "Standard", "Timed", "Hard Mode Standard", "Hard Mode Timed" };
                s = strings[i + 1];

            } else if (identifier == "PlatformType") {
                string[] strings = { "Select Platform Type", "Standard", "Conveyor", "Vine" };
                s = strings[i + 1];

            } else if (identifier == "RightClick") {
                string[] strings = { "Menu", "Undo", "Redo" };
                s = strings[i];

            } else if (identifier == "Goals") {
                if (i == 0) {
                    s = "Target Score: " + font.Format(targetscore.ToString());
                } else if (i == 1) {
                    // The target time is shown through Timer's numeric format, and the score
                    // through font.Format.
                    Timer t = new Timer(targettime, 0);
                    s = "Target Time: " + t.NumericTimeInt();
                } else {
                    s = "Target Damage: " + targetdamage.ToString();
                }

            } else if (identifier == "HardModeG") {
                // The "NoTasb" row is shown inverted: the XOR below prints "Yes" when that key is
                // absent from hardoptions, e.g. absent (false) ^ reverse (true) = true.
                bool reverse = hardoptionstrings[i, 0] == "NoTasb";
                if (i == 0) {
                    WeatherEffect wehehe = WeatherEffect.None;
                    if (weather.Count() > 0) {
                        // Scans every weather entry; the last one with more than one turn decides
                        // the label. None reads "Default", Null reads "None", and anything else is
                        // shown as an added weather.
                        for (int j = 0; j < weather.Count(); j++) {
                            if (weather[j].turns > 1) {
                                wehehe = weather[j].w;
                            }
                        }
                    }

                    if (wehehe == WeatherEffect.None) {
                        s = "Weather: Default";
                    } else if (wehehe == WeatherEffect.Null) {
                        s = "Weather: None";
                    } else {
                        s = "Weather: +" + GetWeatherName(wehehe);
                    }
                } else if (i == hardoptionstrings.GetLength(0) - 1) {
                    // The last row shows customhardbg instead of checking hardoptions.
                    s = hardoptionstrings[i, 1] + ": " + (customhardbg ? "Yes" : "No");
                } else {
                    s = hardoptionstrings[i, 1] + ": " + (hardoptions.Contains(hardoptionstrings[i, 0]) ^ reverse ? "Yes" : "No");
                }
            }
            return s;
        }
    }
}
