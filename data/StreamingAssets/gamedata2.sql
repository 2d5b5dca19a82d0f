-- The shipped game database in readable form. DataService runs this script once, when
-- persistentDataPath/gamedata2.sqlite does not exist yet. Tables and columns are named after the
-- model classes and their properties (SQLite4Unity3d mapping). AllyHeroesDBModel is created in code.

CREATE TABLE "PlayerDataModel" ("id" integer primary key not null, "money" integer, "diamond" integer, "stamina" integer,
    "level" integer, "vipLevel" integer, "mainHero" integer, "name" varchar, "stageID" integer, "raidTicket" integer,
    "zoneID" integer, "lastTimePlay" varchar, "loginDay" integer, "Quest" varchar, "DailyQuest" varchar, "Tutorial" integer,
    "coinLootBox" integer, "gemLootBox" integer, "timeCoinLootBoxOpen" varchar, "timeGemLootBoxOpen" varchar,
    "starBonus" integer, "fixBug" integer, "gift7day" integer, "removeAds" integer);
CREATE TABLE "MainHeroesDBModel" ("charID" integer primary key not null, "level" integer, "evolutionLevel" integer,
    "itemWeapon" integer, "itemArmor" integer, "itemArtifact" integer, "skill1Level" integer, "skill2Level" integer,
    "skill3Level" integer);
CREATE TABLE "ItemsDBModel" ("counterID" integer primary key not null, "id" integer, "level" integer, "numb" integer,
    "equip" integer);
CREATE TABLE "CraftDBModel" ("id" integer primary key not null, "craftID" integer, "craftNumb" integer);
CREATE TABLE "PlayerQuestData" ("questID" integer primary key autoincrement not null, "Type" varchar, "Value1" integer,
    "Value2" integer, "TargetID" integer, "DailyDate" varchar, "DailyCurrentValue" integer);
CREATE TABLE "BlackMarketDBModel" ("id" integer primary key not null, "openTime" varchar, "numbOpen" integer,
    "slotExpand" integer, "numbReset" integer, "listItemID" varchar);
CREATE TABLE "BonusPackDBModel" ("id" integer primary key not null, "packName" varchar, "timeOpen" varchar,
    "numbOpen" integer, "packOpen" varchar);
CREATE TABLE "CastleDBModel" ("id" integer primary key not null, "level" integer, "heroes" varchar, "equip" integer,
    "leftHero1" integer, "leftHero2" integer, "rightHero1" integer, "rightHero2" integer);
CREATE TABLE "GameStageDBModel" ("id" integer primary key autoincrement not null, "stageID" integer, "zoneID" integer,
    "numbStar" integer, "dailyPlay" integer, "easyMode" integer, "normalMode" integer, "hardMode" integer);
CREATE TABLE "ZoneDBModel" ("id" integer primary key not null, "stageID" integer, "zoneID" integer, "numbStage" integer,
    "treasureClaim" integer);
CREATE TABLE "LootBoxDBModel" ("id" integer primary key not null, "numbOpen" integer, "numbMediumOpen" integer,
    "numbHardOpen" integer, "numbSuperHardOpen" integer);
CREATE TABLE "SpecialOfferDBModel" ("id" integer primary key not null, "timeCreate" varchar, "listItem" varchar);

-- Seed rows read by the code without inserting them. Ids agree with data/Resources.
-- The market row (BlackMarketManager reads Table().First()); empty strings mean "not opened yet".
INSERT INTO "BlackMarketDBModel" VALUES (1, '', 0, 0, 0, '');
-- Id 1 is the start pack, the other row the bonus pack (BonusPackManager, update only).
INSERT INTO "BonusPackDBModel" VALUES (1, 'StartPack', '', 0, '');
INSERT INTO "BonusPackDBModel" VALUES (2, 'BonusPack', '', 0, '');
-- The castle of Data/GameCastle (castleId 1) at level 1 with empty hero slots (CastleManager, update only).
INSERT INTO "CastleDBModel" VALUES (1, 1, '', 0, 0, 0, 0, 0);
-- One row per zone of Data/ListAllLevel: id and zoneID are the zone, numbStage its stage count, no treasure claimed.
INSERT INTO "ZoneDBModel" VALUES (1, 0, 1, 3, 0);
INSERT INTO "ZoneDBModel" VALUES (2, 0, 2, 1, 0);
-- One row per stage of Data/ListAllLevel (id, stageID, zoneID), no stars, plays or cleared modes yet.
-- Which stages are open comes from the player's zoneID/stageID (a new player: zone 1, stage 0, so 1-1 is open).
INSERT INTO "GameStageDBModel" VALUES (1, 1, 1, 0, 0, 0, 0, 0);
INSERT INTO "GameStageDBModel" VALUES (2, 2, 1, 0, 0, 0, 0, 0);
INSERT INTO "GameStageDBModel" VALUES (3, 3, 1, 0, 0, 0, 0, 0);
INSERT INTO "GameStageDBModel" VALUES (4, 1, 2, 0, 0, 0, 0, 0);
-- The open counters of each loot box of Data/LootBoxes.
INSERT INTO "LootBoxDBModel" VALUES (1, 0, 0, 0, 0);
INSERT INTO "LootBoxDBModel" VALUES (2, 0, 0, 0, 0);
INSERT INTO "LootBoxDBModel" VALUES (3, 0, 0, 0, 0);
INSERT INTO "LootBoxDBModel" VALUES (4, 0, 0, 0, 0);
-- The special offer row; an empty timeCreate makes SpecialOfferController draw a first set.
INSERT INTO "SpecialOfferDBModel" VALUES (1, '', '');
