-- The game's two tables: the players (Users) and the levels it loads (Levels).
CREATE TABLE IF NOT EXISTS `Users` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `device_id` VARCHAR(255) NOT NULL DEFAULT '',
  `orbs` INT NOT NULL DEFAULT 0,
  `played` INT NOT NULL DEFAULT 0,
  `ad_show` INT NOT NULL DEFAULT 0,
  `onesignal` VARCHAR(255) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS `Levels` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `level` VARCHAR(64) NOT NULL DEFAULT '',
  `version` VARCHAR(64) NOT NULL DEFAULT '',
  `json` TEXT NOT NULL DEFAULT ''
);

-- Chapter 1, level 1, so that a new server has a level to play: a shooter, an orb in its line,
-- one circling the middle and one aside.
INSERT INTO `Levels` (`level`, `version`, `json`)
SELECT 'C_1_L_1', '1', '{"type":"shoot","pivot":{"x":0.0,"y":0.0,"z":0.0},"radius":3.5,"speed":0.0},{"type":"ball","pivot":{"x":-7.0,"y":0.0,"z":0.0},"radius":3.5,"speed":0.0},{"type":"ball","pivot":{"x":0.0,"y":0.0,"z":0.0},"radius":2.0,"speed":1.5},{"type":"ball","pivot":{"x":0.0,"y":0.0,"z":-7.0},"radius":3.5,"speed":0.0}'
FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM `Levels` WHERE `level` = 'C_1_L_1');
