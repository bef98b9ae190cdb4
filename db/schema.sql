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
