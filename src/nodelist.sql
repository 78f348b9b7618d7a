-- The site database's node list, as Patcher_DB's default query reads it.
CREATE TABLE IF NOT EXISTS nodelist
(
	nodeid INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(255) NOT NULL,
	rawip VARCHAR(64) NOT NULL DEFAULT '',
	osname VARCHAR(32) NOT NULL DEFAULT '',
	scratchDir VARCHAR(255) NOT NULL DEFAULT '',
	agentrelease VARCHAR(64) NOT NULL DEFAULT '',
	status VARCHAR(64) NOT NULL DEFAULT '',
	isdeleted CHAR(1) NOT NULL DEFAULT 'N'
);
