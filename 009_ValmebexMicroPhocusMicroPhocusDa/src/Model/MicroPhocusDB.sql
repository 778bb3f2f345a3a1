-- Schema of the MicroPhocus database (MicroPhocusDB.sl3), one table per entity of MicroPhocusModel.
-- The blank database ../Properties/BlankDB.sl3 (resource BlankDB of Properties/Files.resx) is made from
-- this file, from this folder: rm -f ../Properties/BlankDB.sl3; sqlite3 ../Properties/BlankDB.sl3 < MicroPhocusDB.sql
-- Column names are the entity property names. Table names all sort before sqlite_sequence, which
-- the AUTOINCREMENT keys create: DbAdapter's upgrade drops the last table name, taking it for that one.
PRAGMA page_size = 1024;

CREATE TABLE metadata (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	entry_name nvarchar,
	value nvarchar
);
INSERT INTO metadata (entry_name, value) VALUES ('version', '1.0.0.0');

CREATE TABLE driveby_configurations (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	start_time datetime NOT NULL,
	end_time datetime NOT NULL,
	interval integer NOT NULL,
	days integer NOT NULL,
	enabled bit
);

CREATE TABLE broadcast_configurations (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	host_phone nvarchar,
	alarm_phone nvarchar,
	report_time datetime NOT NULL,
	transmission_length integer NOT NULL,
	type integer,
	day_of_broadcast tinyint,
	frequency smallint,
	retry_attempts int,
	retry_delay int,
	onleak_event bit,
	on_diagnostic_failure_event bit,
	commission_delay int,
	domain nvarchar,
	path nvarchar,
	port int,
	first_transmission datetime,
	dst_date datetime,
	dst_adjust int,
	http_checked bit,
	commission_number nvarchar
);

CREATE TABLE configurations (
	guid INTEGER PRIMARY KEY,
	name nvarchar,
	duration integer NOT NULL,
	max_seconds_histogram integer NOT NULL,
	driveby_id integer REFERENCES driveby_configurations (id),
	broadcast_id integer REFERENCES broadcast_configurations (id),
	auto_readback bit,
	survey_mode bit,
	threshold integer
);

CREATE TABLE epoch_configurations (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	start_time datetime,
	config_guid integer NOT NULL REFERENCES configurations (guid),
	Threshold int
);

CREATE TABLE loggers (
	serial INTEGER PRIMARY KEY,
	phone nvarchar,
	config_guid integer REFERENCES configurations (guid),
	latitude real,
	longitude real,
	custom_threshold int,
	screen_x int,
	screen_y int,
	address nvarchar,
	logger_type int NOT NULL ON CONFLICT REPLACE DEFAULT (0)
);

CREATE TABLE epochs (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	start_date_time datetime NOT NULL,
	cnv integer,
	lcf integer,
	battery_voltage real,
	battery_percent_remaining real,
	temperature real,
	coulomb_count integer,
	sound_file nvarchar,
	logger_serial integer NOT NULL REFERENCES loggers (serial),
	config_guid integer NOT NULL,
	latitude real,
	longitude real,
	outlier_thresh int,
	TH2 int,
	TH3 int,
	TH4 int,
	CNT2 int,
	CNT3 int,
	CNT4 int,
	duration int,
	radio_sound_file nvarchar,
	epoch_result_code int
);

CREATE TABLE histograms (
	timestamp datetime NOT NULL,
	epoch_id integer NOT NULL REFERENCES epochs (id),
	bins_array blob,
	PRIMARY KEY (epoch_id, timestamp)
);

CREATE TABLE comments (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	logger_serial integer REFERENCES loggers (serial),
	timestamp datetime NOT NULL,
	comment_text nvarchar
);

CREATE TABLE deployment_records (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	timestamp datetime NOT NULL,
	logger integer NOT NULL REFERENCES loggers (serial),
	latitude real,
	longitude real,
	battery_voltage real,
	battery_remain real,
	temperature real
);

CREATE TABLE batch_details (
	batch_id INTEGER PRIMARY KEY AUTOINCREMENT,
	description nvarchar
);

CREATE TABLE logger_batch (
	logger_serial integer NOT NULL REFERENCES loggers (serial),
	batch_id integer NOT NULL REFERENCES batch_details (batch_id),
	PRIMARY KEY (logger_serial, batch_id)
);

CREATE TABLE report_details (
	report_id INTEGER PRIMARY KEY AUTOINCREMENT,
	type integer NOT NULL,
	comment nvarchar,
	start_date datetime,
	end_date datetime NOT NULL
);

CREATE TABLE logger_report (
	logger_serial integer NOT NULL REFERENCES loggers (serial),
	report_id integer NOT NULL REFERENCES report_details (report_id),
	PRIMARY KEY (logger_serial, report_id)
);

CREATE TABLE latest_logger_data (
	logger_serial INTEGER PRIMARY KEY,
	latest_coulomb_count integer,
	latest_battery_percent_remaining real,
	latest_lcf integer,
	latest_cnv integer,
	latest_latitude real,
	latest_longitude real
);

CREATE TABLE pipes (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	pipe_material tinyint,
	length real,
	diameter real,
	location nvarchar
);

-- The default configuration (guid 0) that the programming page opens with: 15-minute recordings,
-- threshold 20, no modem, drive-by configuration 1 (off, 08:00 to 12:00 every 5 s, no days)
-- that new configurations name too, and epoch 1 at 00:06 (the earliest start the page allows)
-- with threshold 20.
INSERT INTO driveby_configurations (id, start_time, end_time, interval, days, enabled) VALUES (1, '2000-01-01 08:00:00', '2000-01-01 12:00:00', 5, 0, 0);
INSERT INTO configurations (guid, name, duration, max_seconds_histogram, driveby_id, auto_readback, survey_mode, threshold) VALUES (0, 'Default', 900, 10, 1, 0, 0, 20);
INSERT INTO epoch_configurations (id, start_time, config_guid, Threshold) VALUES (1, '2000-01-01 00:06:00', 0, 20);
