/*
 * Builds fixed in-memory catalogs of three cosmetic kinds (water, glass, pencil), indexes them by
 * id, and tracks which items the player owns and has selected through SecurePrefs keys. Init must
 * run first: it fills the arrays, calls each item's SetupRemoteVars while copying it into a
 * per-kind dictionary, then makes sure the first item of each kind is owned and selected.
 * Ownership is either permanent (a flag key) or timed (a duration and a start time, both in whole
 * seconds), and HasItem checks both. The GetUsed methods read the selected id and resolve it
 * through the dictionaries. When the id is unknown or the item is no longer owned, they fall back
 * to the first item and rewrite the selection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Five;

namespace Water
{
    /// <summary>
    /// All state is static: the arrays and dictionaries are shared process-wide, and only ownership
    /// and selection are persisted through SecurePrefs.
    /// </summary>
    public static class Cosmetics
    {
        /// <summary>
        /// Chooses which catalog a call targets; TypeToString turns it into the lowercase segment
        /// embedded in every persisted key, so changing that string changes all keys for that kind.
        /// </summary>
        public enum Type
        {
            Water,
            Glass,
            Pencil,
        }

        /// <summary>
        /// Catalog arrays in display order. Index 0 of each is the starter item that Init grants,
        /// and the Get and GetUsed methods return it as their fallback, so reordering changes the
        /// default.
        /// </summary>
        public static CosmeticWater[] allWaters;
        public static CosmeticGlass[] allGlasses;
        public static CosmeticPencil[] allPencils;

        /// <summary>
        /// Id lookup tables filled by PutArrayToDictionary after each catalog section in Init. They
        /// are never cleared, so a second Init call would hit a duplicate key in Dictionary.Add and
        /// throw.
        /// </summary>
        static Dictionary<string, CosmeticWater> watersDict = new Dictionary<string, CosmeticWater>();
        static Dictionary<string, CosmeticGlass> glassesDict = new Dictionary<string, CosmeticGlass>();
        static Dictionary<string, CosmeticPencil> pencilsDict = new Dictionary<string, CosmeticPencil>();

        /// <summary>
        /// Must run before any Get or GetUsed call, since those read the arrays and dictionaries it
        /// fills. Each item is configured field by field and stored at a fixed index. The ids it
        /// assigns become part of SecurePrefs keys, so changing an id leaves any ownership saved
        /// under the old id unreachable.
        /// </summary>
        public static void Init()
        {
            // These counts must equal the number of slots assigned below. Adding an item without
            // raising its count throws IndexOutOfRangeException at the store. An unfilled slot
            // stays null and makes PutArrayToDictionary throw when it calls SetupRemoteVars on it.
            int allWatersCount = 25;
            int allGlassesCount = 26;
            int allPencilsCount = 20;
            allWaters = new CosmeticWater[allWatersCount];
            allGlasses = new CosmeticGlass[allGlassesCount];
            allPencils = new CosmeticPencil[allPencilsCount];

            // Price 0 marks the starter water; it sits at index 0 and is the one Init grants at
            // the end.
            CosmeticWater water_01 = new();
            water_01.id = "water-01";
            water_01.price = 0;
            water_01.color = new Color32(0x52, 0xAE, 0xEB, 255);

            {
                allWaters[0] = water_01;
            }

            // Plain waters 02 through 15 share price 1000 and differ only in id and color.
            CosmeticWater water_02 = new();
            water_02.id = "water-02";
            water_02.price = 1000;
            water_02.color = new Color32(0x94, 0xD2, 0x42, 255);

            {
                allWaters[1] = water_02;
            }

            CosmeticWater water_03 = new();
            water_03.id = "water-03";
            water_03.price = 1000;
            water_03.color = new Color32(0xFF, 0xFF, 0x00, 255);

            {
                allWaters[2] = water_03;
            }

            CosmeticWater water_04 = new();
            water_04.id = "water-04";
            water_04.price = 1000;
            water_04.color = new Color32(0xFD, 0xB1, 0x3C, 255);

            {
                allWaters[3] = water_04;
            }

            CosmeticWater water_05 = new();
            water_05.id = "water-05";
            water_05.price = 1000;
            water_05.color = new Color32(0xFD, 0x55, 0x3C, 255);

            {
                allWaters[4] = water_05;
            }

            CosmeticWater water_06 = new();
            water_06.id = "water-06";
            water_06.price = 1000;
            water_06.color = new Color32(0xB2, 0xB3, 0xB2, 255);

            {
                allWaters[5] = water_06;
            }

            CosmeticWater water_07 = new();
            water_07.id = "water-07";
            water_07.price = 1000;
            water_07.color = new Color32(0x34, 0x33, 0x34, 255);

            {
                allWaters[6] = water_07;
            }

            CosmeticWater water_08 = new();
            water_08.id = "water-08";
            water_08.price = 1000;
            water_08.color = new Color32(0xC6, 0x4C, 0xC3, 255);

            {
                allWaters[7] = water_08;
            }

            CosmeticWater water_09 = new();
            water_09.id = "water-09";
            water_09.price = 1000;
            water_09.color = new Color32(0xFF, 0x59, 0x9F, 255);

            {
                allWaters[8] = water_09;
            }

            CosmeticWater water_10 = new();
            water_10.id = "water-10";
            water_10.price = 1000;
            water_10.color = new Color32(0xB5, 0x6E, 0x29, 255);

            {
                allWaters[9] = water_10;
            }

            CosmeticWater water_11 = new();
            water_11.id = "water-11";
            water_11.price = 1000;
            water_11.color = new Color32(0x4f, 0x50, 0xFF, 255);

            {
                allWaters[10] = water_11;
            }

            CosmeticWater water_12 = new();
            water_12.id = "water-12";
            water_12.price = 1000;
            water_12.color = new Color32(0, 0xD4, 0xC6, 255);

            {
                allWaters[11] = water_12;
            }

            CosmeticWater water_13 = new();
            water_13.id = "water-13";
            water_13.price = 1000;
            water_13.color = new Color32(0, 0x9E, 0x55, 255);

            {
                allWaters[12] = water_13;
            }

            CosmeticWater water_14 = new();
            water_14.id = "water-14";
            water_14.price = 1000;
            water_14.color = new Color32(0x9F, 0x7A, 0xFF, 255);

            {
                allWaters[13] = water_14;
            }

            CosmeticWater water_15 = new();
            water_15.id = "water-15";
            water_15.price = 1000;
            water_15.color = new Color32(0xEC, 0x4F, 0x63, 255);

            {
                allWaters[14] = water_15;
            }

            // Shared flag for the themed items below; every item that reads LIMITED gets the same
            // isLimited value, so a themed set stays consistent when it is changed here.
            const bool LIMITED = true;

            // Themed waters also set remoteVarsCollection and bundleName. The matching glass and
            // pencil copy remoteVarsCollection from this object, so the three pieces of a set
            // share one collection string before PutArrayToDictionary calls SetupRemoteVars on
            // them.
            CosmeticWater water_dracula = new();
            water_dracula.id = "water-dracula";
            water_dracula.price = 10000;
            water_dracula.color = new Color32(0xFB, 0x55, 0x3B, 255);
            water_dracula.isLimited = LIMITED;
            water_dracula.remoteVarsCollection = "dracula";
            water_dracula.bundleName = "Vampy Pack";
            {
                allWaters[15] = water_dracula;
            }

            CosmeticWater water_frankenstein = new();
            water_frankenstein.id = "water-frankenstein";
            water_frankenstein.price = 10000;
            water_frankenstein.color = new Color32(0x00, 0x92, 0x45, 255);
            water_frankenstein.isLimited = LIMITED;
            water_frankenstein.remoteVarsCollection = "frankenstein";
            water_frankenstein.bundleName = "Franky Pack";
            {
                allWaters[16] = water_frankenstein;
            }

            CosmeticWater water_pumpkin = new();
            water_pumpkin.id = "water-pumpkin";
            water_pumpkin.price = 10000;
            water_pumpkin.color = new Color32(0xFF, 0x8E, 0x1F, 255);
            water_pumpkin.isLimited = LIMITED;
            water_pumpkin.remoteVarsCollection = "pumpkin";
            water_pumpkin.bundleName = "Pumpkin Pack";
            {
                allWaters[17] = water_pumpkin;
            }

            CosmeticWater water_gingerbread = new();
            water_gingerbread.id = "water-gingerbread";
            water_gingerbread.price = 10000;
            water_gingerbread.color = new Color32(0xD1, 0x3E, 0x07, 255);
            water_gingerbread.isLimited = LIMITED;
            water_gingerbread.remoteVarsCollection = "gingerbread";
            water_gingerbread.bundleName = "Gingerbread Pack";
            {
                allWaters[18] = water_gingerbread;
            }

            CosmeticWater water_Grinch = new();
            water_Grinch.id = "water-grinch";
            water_Grinch.price = 10000;
            water_Grinch.color = new Color32(0x7d, 0xf2, 0x24, 255);
            water_Grinch.isLimited = LIMITED;
            water_Grinch.remoteVarsCollection = "grinch";
            water_Grinch.bundleName = "Grinch Pack";
            {
                allWaters[19] = water_Grinch;
            }

            CosmeticWater water_Rudolph = new();
            water_Rudolph.id = "water-rudolph";
            water_Rudolph.price = 10000;
            water_Rudolph.color = new Color32(0xDE, 0x6D, 0x16, 255);
            water_Rudolph.isLimited = LIMITED;
            water_Rudolph.remoteVarsCollection = "rudolph";
            water_Rudolph.bundleName = "Rudolph Pack";
            {
                allWaters[20] = water_Rudolph;
            }

            CosmeticWater water_Santa = new();
            water_Santa.id = "water-santa";
            water_Santa.price = 10000;
            water_Santa.color = new Color32(0xFF, 0x9A, 0x4D, 255);
            water_Santa.isLimited = LIMITED;
            water_Santa.remoteVarsCollection = "santa";
            water_Santa.bundleName = "Santa Pack";
            {
                allWaters[21] = water_Santa;
            }

            CosmeticWater water_Snowman = new();
            water_Snowman.id = "water-snowman";
            water_Snowman.price = 10000;
            water_Snowman.color = new Color32(0xC4, 0xE6, 0xF5, 255);
            water_Snowman.isLimited = LIMITED;
            water_Snowman.remoteVarsCollection = "snowman";
            water_Snowman.bundleName = "Snowman Pack";
            {
                allWaters[22] = water_Snowman;
            }

            // Unlike the earlier themed waters, cupid and valentine set no remoteVarsCollection or
            // bundleName, and neither do their glass and pencil counterparts.
            CosmeticWater water_cupid = new();
            water_cupid.id = "water-cupid";
            water_cupid.price = 10000;
            water_cupid.color = new Color32(0xfc, 0x53, 0x76, 255);
            water_cupid.isLimited = LIMITED;

            {
                allWaters[23] = water_cupid;
            }

            CosmeticWater water_valentine = new();
            water_valentine.id = "water-valentine";
            water_valentine.price = 10000;
            // These Color32 components are written in decimal rather than hex; both forms are byte
            // values from 0 to 255.
            water_valentine.color = new Color32(237, 92, 194, 255);
            water_valentine.isLimited = LIMITED;

            {
                allWaters[24] = water_valentine;
            }

            // Indexes the waters only after all 25 slots are filled; Dictionary.Add throws on a
            // repeated id, so every id within a catalog must be unique.
            PutArrayToDictionary(allWaters, watersDict);

            // Glasses carry a sprite resource name plus three face sprite names. Every face set
            // below follows the suffix pattern -03 for sad, -02 for happy and -01 for excited.
            CosmeticGlass glass_01 = new();
            glass_01.id = "glass-01";
            glass_01.price = 0;
            glass_01.color = new Color32(0x95, 0xA5, 0xA6, 255);
            // Many glasses reuse resource "glass-01" and are told apart by color and face names.
            glass_01.resourcesName = "glass-01";
            glass_01.faceSad = "emotions_2-03";
            glass_01.faceHappy = "emotions_2-02";
            glass_01.faceExcited = "emotions_2-01";
            {
                allGlasses[0] = glass_01;
            }

            CosmeticGlass glass_02 = new();
            glass_02.id = "glass-02";
            glass_02.price = 4000;
            glass_02.color = new Color32(0xB5, 0x6D, 0x29, 255);
            glass_02.resourcesName = "glass-01";
            glass_02.faceSad = "emotions_dog-03";
            glass_02.faceHappy = "emotions_dog-02";
            glass_02.faceExcited = "emotions_dog-01";
            {
                allGlasses[1] = glass_02;
            }

            // Variable names do not match ids here: glass_pig is stored as "glass-03", and only
            // the id reaches lookups and SecurePrefs keys.
            CosmeticGlass glass_pig = new();
            glass_pig.id = "glass-03";
            glass_pig.price = 4000;
            glass_pig.color = new Color32(0xFF, 0x8F, 0x8F, 255);
            glass_pig.resourcesName = "glass-01";
            glass_pig.faceSad = "emotions_pig-03";
            glass_pig.faceHappy = "emotions_pig-02";
            glass_pig.faceExcited = "emotions_pig-01";
            // Several plain glasses set isLimited with a literal true instead of the LIMITED
            // constant, so changing LIMITED does not affect them.
            glass_pig.isLimited = true;
            {
                allGlasses[2] = glass_pig;
            }

            CosmeticGlass glass_panda = new();
            glass_panda.id = "glass-04";
            glass_panda.price = 4000;
            glass_panda.color = new Color32(0xF2, 0xF2, 0xF2, 255);
            glass_panda.resourcesName = "glass-01";
            glass_panda.faceSad = "emotions_panda-03";
            glass_panda.faceHappy = "emotions_panda-02";
            glass_panda.faceExcited = "emotions_panda-01";
            {
                allGlasses[3] = glass_panda;
            }

            CosmeticGlass glass_cat_1 = new();
            glass_cat_1.id = "glass-05";
            glass_cat_1.price = 2000;
            glass_cat_1.color = new Color32(0x65, 0x66, 0x65, 255);
            glass_cat_1.resourcesName = "glass-01";
            glass_cat_1.faceSad = "emotions_cat_1-03";
            glass_cat_1.faceHappy = "emotions_cat_1-02";
            glass_cat_1.faceExcited = "emotions_cat_1-01";
            glass_cat_1.isLimited = true;
            {
                allGlasses[4] = glass_cat_1;
            }

            CosmeticGlass glass_cat_2 = new();
            glass_cat_2.id = "glass-06";
            glass_cat_2.price = 2000;
            glass_cat_2.color = new Color32(0xFF, 0xFF, 0x00, 255);
            glass_cat_2.resourcesName = "glass-01";
            glass_cat_2.faceSad = "emotions_cat_2-03";
            glass_cat_2.faceHappy = "emotions_cat_2-02";
            glass_cat_2.faceExcited = "emotions_cat_2-01";
            glass_cat_2.isLimited = true;
            {
                allGlasses[5] = glass_cat_2;
            }

            CosmeticGlass glass_cat_3 = new();
            glass_cat_3.id = "glass-07";
            glass_cat_3.price = 2000;
            glass_cat_3.color = new Color32(0xff, 0xff, 0xff, 255);
            glass_cat_3.resourcesName = "glass_color-08";
            glass_cat_3.faceSad = "emotions_unicorn-03";
            glass_cat_3.faceHappy = "emotions_unicorn-02";
            glass_cat_3.faceExcited = "emotions_unicorn-01";
            glass_cat_3.isLimited = true;
            {
                allGlasses[6] = glass_cat_3;
            }

            CosmeticGlass glass_person_1 = new();
            glass_person_1.id = "glass-08";
            glass_person_1.price = 1000;
            glass_person_1.color = new Color32(0x8c, 0x9e, 0x9c, 255);
            glass_person_1.resourcesName = "glass-01";
            glass_person_1.faceSad = "emotions_person_1-03";
            glass_person_1.faceHappy = "emotions_person_1-02";
            glass_person_1.faceExcited = "emotions_person_1-01";
            glass_person_1.isLimited = true;
            {
                allGlasses[7] = glass_person_1;
            }

            CosmeticGlass glass_person_2 = new();
            glass_person_2.id = "glass-09";
            glass_person_2.price = 1000;
            glass_person_2.color = new Color32(0x94, 0xA5, 0xA5, 255);
            glass_person_2.resourcesName = "glass-01";
            glass_person_2.faceSad = "emotions_person_2-03";
            glass_person_2.faceHappy = "emotions_person_2-02";
            glass_person_2.faceExcited = "emotions_person_2-01";
            glass_person_2.isLimited = true;
            {
                allGlasses[8] = glass_person_2;
            }

            CosmeticGlass glass_person_3 = new();
            glass_person_3.id = "glass-010";
            glass_person_3.price = 400;
            glass_person_3.color = new Color32(0xff, 0xff, 0xff, 255);
            glass_person_3.resourcesName = "glass-01";
            glass_person_3.faceSad = "emotions_person_3-03";
            glass_person_3.faceHappy = "emotions_person_3-02";
            glass_person_3.faceExcited = "emotions_person_3-01";
            glass_person_3.isLimited = true;
            {
                allGlasses[9] = glass_person_3;
            }
            CosmeticGlass glass_11 = new();
            glass_11.id = "glass-11";
            glass_11.price = 150;
            glass_11.color = new Color32(0xff, 0xff, 0xff, 255); ;
            glass_11.resourcesName = "glass-01";
            glass_11.faceSad = "emotions_squirrel-03";
            glass_11.faceHappy = "emotions_squirrel-02";
            glass_11.faceExcited = "emotions_squirrel-01";
            glass_11.isLimited = true;
            {
                allGlasses[10] = glass_11;
            }

            CosmeticGlass glass_dracula = new();
            glass_dracula.id = "glass-dracula";
            glass_dracula.price = 10000;
            glass_dracula.color = new Color32(0x4D, 0x4D, 0x4D, 255);
            glass_dracula.resourcesName = "glass-01";
            glass_dracula.faceSad = "emotions_dracula-03";
            glass_dracula.faceHappy = "emotions_dracula-02";
            glass_dracula.faceExcited = "emotions_dracula-01";
            glass_dracula.isLimited = LIMITED;
            // Copies the water's collection instead of repeating the literal, tying the dracula
            // set to one string.
            glass_dracula.remoteVarsCollection = water_dracula.remoteVarsCollection;
            {
                allGlasses[11] = glass_dracula;
            }

            CosmeticGlass glass_frankenstein = new();
            glass_frankenstein.id = "glass-frankenstein";
            glass_frankenstein.price = 10000;
            glass_frankenstein.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_frankenstein.resourcesName = "glass_color-10";
            glass_frankenstein.faceSad = "emotions_frankenstein-03";
            glass_frankenstein.faceHappy = "emotions_frankenstein-02";
            glass_frankenstein.faceExcited = "emotions_frankenstein-01";
            glass_frankenstein.isLimited = LIMITED;
            glass_frankenstein.remoteVarsCollection = water_frankenstein.remoteVarsCollection;
            {
                allGlasses[12] = glass_frankenstein;
            }

            CosmeticGlass glass_pumpkin = new();
            glass_pumpkin.id = "glass-pumpkin";
            glass_pumpkin.price = 10000;
            glass_pumpkin.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_pumpkin.resourcesName = "glass_color-09";
            glass_pumpkin.faceSad = "emotions_pumpkin-03";
            glass_pumpkin.faceHappy = "emotions_pumpkin-02";
            glass_pumpkin.faceExcited = "emotions_pumpkin-01";
            glass_pumpkin.isLimited = LIMITED;
            glass_pumpkin.remoteVarsCollection = water_pumpkin.remoteVarsCollection;
            {
                allGlasses[13] = glass_pumpkin;
            }

            // glass_bird01 reuses the person_1 face names. glass_bird01, glass_giraffe01,
            // glass_person06 and glass_bear01 set neither isLimited nor remoteVarsCollection.
            CosmeticGlass glass_bird01 = new();
            glass_bird01.id = "glass-bird01";
            glass_bird01.price = 10000;
            glass_bird01.color = new Color32(0xFF, 0xFF, 0x00, 255);
            glass_bird01.resourcesName = "glass-01";
            glass_bird01.faceSad = "emotions_person_1-03";
            glass_bird01.faceHappy = "emotions_person_1-02";
            glass_bird01.faceExcited = "emotions_person_1-01";
            {
                allGlasses[14] = glass_bird01;
            }

            CosmeticGlass glass_giraffe01 = new();
            glass_giraffe01.id = "glass-giraffe01";
            glass_giraffe01.price = 10000;
            glass_giraffe01.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_giraffe01.resourcesName = "glass_color-06";
            glass_giraffe01.faceSad = "emotions_giraffe-03";
            glass_giraffe01.faceHappy = "emotions_giraffe-02";
            glass_giraffe01.faceExcited = "emotions_giraffe-01";
            {
                allGlasses[15] = glass_giraffe01;
            }

            CosmeticGlass glass_person06 = new();
            glass_person06.id = "glass-person06";
            glass_person06.price = 10000;
            glass_person06.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_person06.resourcesName = "glass_color-07";
            glass_person06.faceSad = "emotions_person_6-03";
            glass_person06.faceHappy = "emotions_person_6-02";
            glass_person06.faceExcited = "emotions_person_6-01";
            {
                allGlasses[16] = glass_person06;
            }

            CosmeticGlass glass_gingerbread = new();
            glass_gingerbread.id = "glass-gingerbread";
            glass_gingerbread.price = 10000;
            glass_gingerbread.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_gingerbread.resourcesName = "glass_color-11";
            glass_gingerbread.faceSad = "emotions_ginger-03";
            glass_gingerbread.faceHappy = "emotions_ginger-02";
            glass_gingerbread.faceExcited = "emotions_ginger-01";
            glass_gingerbread.isLimited = LIMITED;
            glass_gingerbread.remoteVarsCollection = water_gingerbread.remoteVarsCollection;
            {
                allGlasses[17] = glass_gingerbread;
            }

            CosmeticGlass glass_grinch = new();
            glass_grinch.id = "glass-grinch";
            glass_grinch.price = 10000;
            glass_grinch.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_grinch.resourcesName = "glass_color-12";
            glass_grinch.faceSad = "emotions_grinch-03";
            glass_grinch.faceHappy = "emotions_grinch-02";
            glass_grinch.faceExcited = "emotions_grinch-01";
            glass_grinch.isLimited = LIMITED;
            glass_grinch.remoteVarsCollection = water_Grinch.remoteVarsCollection;
            {
                allGlasses[18] = glass_grinch;
            }

            CosmeticGlass glass_rudolph = new();
            glass_rudolph.id = "glass-rudolph";
            glass_rudolph.price = 10000;
            glass_rudolph.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_rudolph.resourcesName = "glass_color-15";
            glass_rudolph.faceSad = "emotions_rudolph-03";
            glass_rudolph.faceHappy = "emotions_rudolph-02";
            glass_rudolph.faceExcited = "emotions_rudolph-01";
            glass_rudolph.isLimited = LIMITED;
            glass_rudolph.remoteVarsCollection = water_Rudolph.remoteVarsCollection;
            {
                allGlasses[19] = glass_rudolph;
            }

            CosmeticGlass glass_santa = new();
            glass_santa.id = "glass-santa";
            glass_santa.price = 10000;
            glass_santa.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_santa.resourcesName = "glass_color-14";
            glass_santa.faceSad = "emotions_santa-03";
            glass_santa.faceHappy = "emotions_santa-02";
            glass_santa.faceExcited = "emotions_santa-01";
            glass_santa.isLimited = LIMITED;
            glass_santa.remoteVarsCollection = water_Santa.remoteVarsCollection;
            {
                allGlasses[20] = glass_santa;
            }

            CosmeticGlass glass_snowman = new();
            glass_snowman.id = "glass-snowman";
            glass_snowman.price = 10000;
            glass_snowman.color = new Color32(0xFF, 0xFF, 0xFF, 255);
            glass_snowman.resourcesName = "glass_color-13";
            glass_snowman.faceSad = "emotions_snowman-03";
            glass_snowman.faceHappy = "emotions_snowman-02";
            glass_snowman.faceExcited = "emotions_snowman-01";
            glass_snowman.isLimited = LIMITED;
            glass_snowman.remoteVarsCollection = water_Snowman.remoteVarsCollection;
            {
                allGlasses[21] = glass_snowman;
            }

            // glass_bear01 shares resourcesName and face names with glass-07 (glass_cat_3) and
            // differs from it in id, price, color and the limited flag.
            CosmeticGlass glass_bear01 = new();
            glass_bear01.id = "glass-bear01";
            glass_bear01.price = 10000;
            glass_bear01.color = new Color32(0xE6, 0x93, 0x40, 255);
            glass_bear01.resourcesName = "glass_color-08";
            glass_bear01.faceSad = "emotions_unicorn-03";
            glass_bear01.faceHappy = "emotions_unicorn-02";
            glass_bear01.faceExcited = "emotions_unicorn-01";
            {
                allGlasses[22] = glass_bear01;
            }

            CosmeticGlass glass_cupid = new();
            glass_cupid.id = "glass-cupid";
            glass_cupid.price = 10000;
            // Color.white is used here where other glasses use Color32 literals; Unity converts
            // between Color and Color32 implicitly.
            glass_cupid.color = Color.white;
            glass_cupid.resourcesName = "glass_color-16";
            glass_cupid.faceSad = "emotions_cupid-03";
            glass_cupid.faceHappy = "emotions_cupid-02";
            glass_cupid.faceExcited = "emotions_cupid-01";
            glass_cupid.isLimited = LIMITED;
            {
                allGlasses[23] = glass_cupid;
            }

            CosmeticGlass glass_valentine0 = new();
            glass_valentine0.id = "glass-valentine-0";
            glass_valentine0.price = 10000;
            glass_valentine0.color = Color.white;
            glass_valentine0.resourcesName = "glass_color-18";
            glass_valentine0.faceSad = "emotions_boy_val-03";
            glass_valentine0.faceHappy = "emotions_boy_val-02";
            glass_valentine0.faceExcited = "emotions_boy_val-01";
            glass_valentine0.isLimited = LIMITED;
            {
                allGlasses[24] = glass_valentine0;
            }

            CosmeticGlass glass_valentine1 = new();
            glass_valentine1.id = "glass-valentine-1";
            glass_valentine1.price = 10000;
            glass_valentine1.color = Color.white;
            glass_valentine1.resourcesName = "glass_color-17";
            glass_valentine1.faceSad = "emotions_girl_val-03";
            glass_valentine1.faceHappy = "emotions_girl_val-02";
            glass_valentine1.faceExcited = "emotions_girl_val-01";
            glass_valentine1.isLimited = LIMITED;
            {
                allGlasses[25] = glass_valentine1;
            }

            // The 26 glass ids only need to be unique among glasses, since each kind has its own
            // dictionary.
            PutArrayToDictionary(allGlasses, glassesDict);

            // Pencils carry a resource name and an ink color but no face names or body color;
            // pencil-01 at index 0 is the free starter.
            CosmeticPencil pencil_01 = new();
            pencil_01.id = "pencil-01";
            pencil_01.price = 0;
            pencil_01.resourcesName = "pencil-01";
            pencil_01.inkColor = Color.black;
            {
                allPencils[0] = pencil_01;
            }

            CosmeticPencil pencil_02 = new();
            pencil_02.id = "pencil-02";
            pencil_02.price = 2000;
            pencil_02.resourcesName = "pencil-02";
            pencil_02.inkColor = new Color32(0x4A, 0x65, 0xA5, 255);
            {
                allPencils[1] = pencil_02;
            }

            CosmeticPencil pencil_03 = new();
            pencil_03.id = "pencil-03";
            pencil_03.price = 2000;
            pencil_03.resourcesName = "pencil-03";
            pencil_03.inkColor = new Color32(0x79, 0x31, 0x76, 255);
            {
                allPencils[2] = pencil_03;
            }

            CosmeticPencil pencil_04 = new();
            pencil_04.id = "pencil-04";
            pencil_04.price = 2000;
            pencil_04.resourcesName = "pencil-04";
            pencil_04.inkColor = new Color32(0x32, 0x4A, 0xAA, 255);
            {
                allPencils[3] = pencil_04;
            }

            CosmeticPencil pencil_05 = new();
            pencil_05.id = "pencil-05";
            pencil_05.price = 1000;
            pencil_05.resourcesName = "pencil-05";
            pencil_05.inkColor = new Color32(0x00, 0x74, 0x91, 255);
            {
                allPencils[4] = pencil_05;
            }

            CosmeticPencil pencil_06 = new();
            pencil_06.id = "pencil-06";
            pencil_06.price = 1000;
            pencil_06.resourcesName = "pencil-06";
            pencil_06.inkColor = new Color32(0x17, 0x82, 0x5C, 255);
            {
                allPencils[5] = pencil_06;
            }

            CosmeticPencil pencil_07 = new();
            pencil_07.id = "pencil-07";
            pencil_07.price = 400;
            pencil_07.resourcesName = "pencil-07";
            pencil_07.inkColor = new Color32(0xDE, 0x21, 0x22, 255);
            {
                allPencils[6] = pencil_07;
            }

            CosmeticPencil pencil_08 = new();
            pencil_08.id = "pencil-08";
            pencil_08.price = 400;
            pencil_08.resourcesName = "pencil-08";
            pencil_08.inkColor = new Color32(0xE7, 0x21, 0x76, 255);
            {
                allPencils[7] = pencil_08;
            }

            CosmeticPencil pencil_09 = new();
            pencil_09.id = "pencil-09";
            pencil_09.price = 150;
            pencil_09.resourcesName = "pencil-09";
            pencil_09.inkColor = new Color32(0xEF, 0x5A, 0x26, 255);
            {
                allPencils[8] = pencil_09;
            }

            CosmeticPencil pencil_10 = new();
            pencil_10.id = "pencil-10";
            pencil_10.price = 150;
            pencil_10.resourcesName = "pencil-10";
            pencil_10.inkColor = new Color32(0x8C, 0x61, 0x39, 255);
            {
                allPencils[9] = pencil_10;
            }

            // From here the pencil id and resourcesName diverge: pencil-dracula loads resource
            // pencil-11, and the themed resource numbers are not in catalog order.
            CosmeticPencil pencil_dracula = new();
            pencil_dracula.id = "pencil-dracula";
            pencil_dracula.price = 10000;
            pencil_dracula.resourcesName = "pencil-11";
            pencil_dracula.inkColor = new Color32(0x93, 0x27, 0x8F, 255);
            pencil_dracula.isLimited = LIMITED;
            pencil_dracula.remoteVarsCollection = water_dracula.remoteVarsCollection;
            {
                allPencils[10] = pencil_dracula;
            }

            CosmeticPencil pencil_frankenstein = new();
            pencil_frankenstein.id = "pencil-frankenstein";
            pencil_frankenstein.price = 10000;
            pencil_frankenstein.resourcesName = "pencil-13";
            pencil_frankenstein.inkColor = new Color32(0x60, 0x38, 0x13, 255);
            pencil_frankenstein.isLimited = LIMITED;
            pencil_frankenstein.remoteVarsCollection = water_frankenstein.remoteVarsCollection;
            {
                allPencils[11] = pencil_frankenstein;
            }

            CosmeticPencil pencil_pumpkin = new();
            pencil_pumpkin.id = "pencil-pumpkin";
            pencil_pumpkin.price = 10000;
            pencil_pumpkin.resourcesName = "pencil-12";
            pencil_pumpkin.inkColor = new Color32(0x39, 0xB5, 0x4A, 255);
            pencil_pumpkin.isLimited = LIMITED;
            pencil_pumpkin.remoteVarsCollection = water_pumpkin.remoteVarsCollection;
            {
                allPencils[12] = pencil_pumpkin;
            }

            CosmeticPencil pencil_gingerbread = new();
            pencil_gingerbread.id = "pencil-gingerbread";
            pencil_gingerbread.price = 10000;
            pencil_gingerbread.resourcesName = "pencil-15";
            pencil_gingerbread.inkColor = new Color32(0xED, 0x1C, 0x24, 255);
            pencil_gingerbread.isLimited = LIMITED;
            pencil_gingerbread.remoteVarsCollection = water_gingerbread.remoteVarsCollection;
            {
                allPencils[13] = pencil_gingerbread;
            }

            CosmeticPencil pencil_Grinch = new();
            pencil_Grinch.id = "pencil-grinch";
            pencil_Grinch.price = 10000;
            pencil_Grinch.resourcesName = "pencil-16";
            pencil_Grinch.inkColor = new Color32(0x00, 0x92, 0x45, 255);
            pencil_Grinch.isLimited = LIMITED;
            pencil_Grinch.remoteVarsCollection = water_Grinch.remoteVarsCollection;
            {
                allPencils[14] = pencil_Grinch;
            }

            CosmeticPencil pencil_Rudolph = new();
            pencil_Rudolph.id = "pencil-rudolph";
            pencil_Rudolph.price = 10000;
            pencil_Rudolph.resourcesName = "pencil-14";
            pencil_Rudolph.inkColor = new Color32(0xF1, 0x5A, 0x24, 255);
            pencil_Rudolph.isLimited = LIMITED;
            pencil_Rudolph.remoteVarsCollection = water_Rudolph.remoteVarsCollection;
            {
                allPencils[15] = pencil_Rudolph;
            }

            CosmeticPencil pencil_Santa = new();
            pencil_Santa.id = "pencil-santa";
            pencil_Santa.price = 10000;
            pencil_Santa.resourcesName = "pencil-18";
            pencil_Santa.inkColor = new Color32(0xFF, 0x00, 0x00, 255);
            pencil_Santa.isLimited = LIMITED;
            pencil_Santa.remoteVarsCollection = water_Santa.remoteVarsCollection;
            {
                allPencils[16] = pencil_Santa;
            }

            CosmeticPencil pencil_Snowman = new();
            pencil_Snowman.id = "pencil-snowman";
            pencil_Snowman.price = 10000;
            pencil_Snowman.resourcesName = "pencil-17";
            pencil_Snowman.inkColor = new Color32(0x29, 0xAB, 0xE2, 255);
            pencil_Snowman.isLimited = LIMITED;
            pencil_Snowman.remoteVarsCollection = water_Snowman.remoteVarsCollection;
            {
                allPencils[17] = pencil_Snowman;
            }

            // Like the cupid and valentine waters and glasses, these pencils have no
            // remoteVarsCollection.
            CosmeticPencil pencil_cupid = new();
            pencil_cupid.id = "pencil-cupid";
            pencil_cupid.price = 10000;
            pencil_cupid.resourcesName = "pencil-19";
            pencil_cupid.inkColor = new Color32(0xFF, 0x69, 0x8C, 255);
            pencil_cupid.isLimited = LIMITED;
            {
                allPencils[18] = pencil_cupid;
            }

            CosmeticPencil pencil_valentine = new();
            pencil_valentine.id = "pencil-valentine";
            pencil_valentine.price = 10000;
            pencil_valentine.resourcesName = "pencil-20";
            pencil_valentine.inkColor = new Color32(0x00, 0xC7, 0x11, 255);
            pencil_valentine.isLimited = LIMITED;
            {
                allPencils[19] = pencil_valentine;
            }

            // All three catalogs are now complete. The grants below index the arrays, but HasItem,
            // UnlockItem and UseItem touch only SecurePrefs, not the dictionaries.
            PutArrayToDictionary(allPencils, pencilsDict);

            // On first run, or whenever the starter is not owned, marks it permanently owned and
            // selects it. Once the flag key exists, HasItem is true, so a selection the player
            // made later is not overwritten on the next Init.
            if (!HasItem(Type.Water, allWaters[0].id)) { UnlockItem(Type.Water, allWaters[0].id); UseItem(Type.Water, allWaters[0].id); }
            if (!HasItem(Type.Glass, allGlasses[0].id)) { UnlockItem(Type.Glass, allGlasses[0].id); UseItem(Type.Glass, allGlasses[0].id); }
            if (!HasItem(Type.Pencil, allPencils[0].id)) { UnlockItem(Type.Pencil, allPencils[0].id); UseItem(Type.Pencil, allPencils[0].id); }
        }

        /// <summary>
        /// Generic so one loop serves all three catalogs; the CosmeticItem constraint gives access
        /// to id and SetupRemoteVars.
        /// </summary>
        static void PutArrayToDictionary<T>(T[] ts, Dictionary<string, T> dict) where T : CosmeticItem
        {
            for (int ii = 0; ii < ts.Length; ++ii)
            {
                // SetupRemoteVars runs on every item in array order, before the item becomes
                // reachable by id.
                ts[ii].SetupRemoteVars();
                // Add rather than the indexer, so a duplicate id throws ArgumentException instead
                // of silently replacing the earlier item.
                dict.Add(ts[ii].id, ts[ii]);
            }
        }

        /// <summary>
        /// Gives the lowercase segment used by all four key builders; for example, Type.Pencil
        /// gives "pencil".
        /// </summary>
        public static string TypeToString(Type type)
        {
            switch (type)
            {
                case Type.Water:
                    return "water";
                case Type.Glass:
                    return "glass";
                case Type.Pencil:
                    return "pencil";
                // Reached only for values cast to Type from integers outside the three members.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Permanent-ownership flag key; for example, Type.Water with "water-05" gives
        /// "cosmetic_water_water-05". UnlockItem writes it, and HasItem checks only its presence,
        /// not its value.
        /// </summary>
        public static string CosmeticKey(Type type, string id)
        {
            return $"cosmetic_{TypeToString(type)}_{id}";
        }

        /// <summary>
        /// One selection key per kind, for example "cosmetic_used_glass", so selecting an item
        /// replaces the previous selection of that kind.
        /// </summary>
        public static string CosmeticUsedKey(Type type)
        {
            return $"cosmetic_used_{TypeToString(type)}";
        }

        /// <summary>
        /// Timed-unlock keys append a suffix to the ownership key, for example
        /// "cosmetic_pencil_pencil-santa_limited_duration", and "_limited_start" for the next
        /// builder. The permanent flag and the timed pair are stored independently.
        /// </summary>
        public static string CosmeticLimitedDurationKey(Type type, string id)
        {
            return $"cosmetic_{TypeToString(type)}_{id}_limited_duration";
        }

        public static string CosmeticLimitedStartKey(Type type, string id)
        {
            return $"cosmetic_{TypeToString(type)}_{id}_limited_start";
        }

        /// <summary>
        /// Stores the id without checking that it is known or owned; the GetUsed methods validate
        /// it on read and reset to the starter when needed.
        /// </summary>
        public static void UseItem(Type type, string id)
        {
            SecurePrefs.SetString(CosmeticUsedKey(type), id);
        }

        /// <summary>
        /// Permanent unlock: HasItem tests only that this key exists, so the stored 1 is never read
        /// back here.
        /// </summary>
        public static void UnlockItem(Type type, string id)
        {
            SecurePrefs.SetInt(CosmeticKey(type, id), 1);
        }
        /// <summary>
        /// Timed unlock: stores the duration and the current time in seconds but not the permanent
        /// flag, so ownership lapses once duration seconds pass. A repeat call restarts the timer
        /// from now with the new duration instead of extending the old one.
        /// </summary>
        public static void UnlockItem(Type type, string id, long duration)
        {
            SecurePrefs.SetLong(CosmeticLimitedDurationKey(type, id), duration);
            // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds since
            // DateTime's zero point. HasItem and GetUnlockLimitedDuration use the same division,
            // so duration must be passed in seconds.
            SecurePrefs.SetLong(CosmeticLimitedStartKey(type, id), DateTime.UtcNow.Ticks / 10000000);
        }

        /// <summary>
        /// The permanent flag wins; only without it does the timed pair decide ownership.
        /// </summary>
        public static bool HasItem(Type type, string id)
        {
            long duration = SecurePrefs.GetLong(CosmeticLimitedDurationKey(type, id));
            long start = SecurePrefs.GetLong(CosmeticLimitedStartKey(type, id));
            if (SecurePrefs.HasKey(CosmeticKey(type, id)))
            {
                return true;
            }
            // Example: unlocked at start 1,000 with duration 3,600. At now 4,599, passedTime is
            // 3,599 < 3,600, so the result is true; at 4,600 they are equal and the strict
            // comparison returns false. A clock set back before start makes passedTime negative,
            // which still counts as owned while duration is positive.
            long passedTime = DateTime.UtcNow.Ticks / 10000000 - start;
            return passedTime < duration;
        }

        /// <summary>
        /// Remaining timed-unlock seconds, clamped at zero; it ignores the permanent flag, so it
        /// reflects only the timed pair.
        /// </summary>
        public static long GetUnlockLimitedDuration(Type type, string id)
        {
            long duration = SecurePrefs.GetLong(CosmeticLimitedDurationKey(type, id));
            long start = SecurePrefs.GetLong(CosmeticLimitedStartKey(type, id));
            long now = DateTime.UtcNow.Ticks / 10000000;

            long passedTime = now - start;

            // Example: duration 3,600 with 1,000 seconds passed leaves 2,600; after 4,000 seconds,
            // left would be -400 and is clamped to 0. A clock moved back before start can make
            // left exceed duration.
            long left = duration - passedTime;
            if (left < 0)
            {
                left = 0;
            }
            return left;
        }

        /// <summary>
        /// Unknown ids resolve to the starter water, so callers get an item instead of null once
        /// Init has run; a null id makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static CosmeticWater GetWater(string id)
        {
            if (watersDict.TryGetValue(id, out CosmeticWater w))
            {
                return w;
            }
            return allWaters[0];
        }

        /// <summary>
        /// Same lookup rule as GetWater, with allGlasses[0] as the fallback.
        /// </summary>
        public static CosmeticGlass GetGlass(string id)
        {
            if (glassesDict.TryGetValue(id, out CosmeticGlass g))
            {
                return g;
            }
            return allGlasses[0];
        }

        /// <summary>
        /// Same lookup rule as GetWater, with allPencils[0] as the fallback.
        /// </summary>
        public static CosmeticPencil GetPencil(string id)
        {
            if(pencilsDict.TryGetValue(id, out CosmeticPencil p))
            {
                return p;
            }
            return allPencils[0];
        }

        /// <summary>
        /// Resolves the saved selection, then checks ownership. An unknown id already maps to the
        /// starter through GetWater, while an item whose timed unlock has expired is replaced by
        /// the starter. In that case the selection is rewritten, so later reads agree.
        /// </summary>
        public static CosmeticWater GetUsedWater()
        {
            CosmeticWater water = GetWater(SecurePrefs.GetString(CosmeticUsedKey(Type.Water)));
            // Example: "water-dracula" selected after a 3,600-second timed unlock; once that time
            // has passed, HasItem is false, so the selection key is rewritten to "water-01" and
            // that water is returned.
            if (!HasItem(Type.Water, water.id))
            {
                UseItem(Type.Water, allWaters[0].id);
                return allWaters[0];
            }
            return water;
        }

        /// <summary>
        /// Same flow as GetUsedWater for glasses: unknown ids fall back through GetGlass, and
        /// unowned ones reset the selection to allGlasses[0].
        /// </summary>
        public static CosmeticGlass GetUsedGlass()
        {
            CosmeticGlass glass = GetGlass(SecurePrefs.GetString(CosmeticUsedKey(Type.Glass)));
            if (!HasItem(Type.Glass, glass.id))
            {
                UseItem(Type.Glass, allGlasses[0].id);
                return allGlasses[0];
            }
            return glass;
        }

        /// <summary>
        /// Same flow as GetUsedWater for pencils: unknown ids fall back through GetPencil, and
        /// unowned ones reset the selection to allPencils[0].
        /// </summary>
        public static CosmeticPencil GetUsedPencil()
        {
            CosmeticPencil pencil = GetPencil(SecurePrefs.GetString(CosmeticUsedKey(Type.Pencil)));
            if (!HasItem(Type.Pencil, pencil.id))
            {
                UseItem(Type.Pencil, allPencils[0].id);
                return allPencils[0];
            }
            return pencil;
        }
    }

}
