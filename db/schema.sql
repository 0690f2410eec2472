-- Elbenor's tables and pr_* stored procedures, in MariaDB's dialect.
-- Parameters are in the order that the library passes them; photo rows are read by column position.

CREATE TABLE admins (
	admin_id INT AUTO_INCREMENT PRIMARY KEY,
	user_name VARCHAR(50) NOT NULL UNIQUE,
	pass VARCHAR(50) NOT NULL
);

CREATE TABLE cats_main (
	cat_id INT AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(50) NOT NULL,
	on_pic_id INT NULL,
	off_pic_id INT NULL
);

-- the MainCat values
INSERT INTO cats_main (cat_id, name) VALUES (1, 'People'), (2, 'Places'), (3, 'Things');

CREATE TABLE pics (
	pic_id INT AUTO_INCREMENT PRIMARY KEY,
	file_name VARCHAR(100) NOT NULL,
	pic_type INT NOT NULL,
	cat_id INT NOT NULL REFERENCES cats_main (cat_id),
	name VARCHAR(100) NULL,
	description VARCHAR(500) NULL,
	height INT NULL,
	width INT NULL,
	show_home BOOLEAN NOT NULL DEFAULT FALSE,
	pic_order INT NOT NULL DEFAULT 0
);

CREATE TABLE pic_keywords (
	pic_id INT NOT NULL REFERENCES pics (pic_id) ON DELETE CASCADE,
	keyword VARCHAR(100) NOT NULL
);

-- a photo's parent thumbnail
CREATE TABLE pic_rels (
	pic_id INT PRIMARY KEY REFERENCES pics (pic_id) ON DELETE CASCADE,
	parent_pic_id INT NOT NULL
);

-- a photo's popup window
CREATE TABLE pic_popups (
	pic_id INT PRIMARY KEY REFERENCES pics (pic_id) ON DELETE CASCADE,
	window_height INT NOT NULL,
	window_width INT NOT NULL
);

-- a photo row: 0 id, 1 file name, 2 type, 3 main category, 4 name, 5 description, 6 height, 7 width,
-- 8 parent, 9 show on home, 10 order, 11 popup, 12 window width, 13 window height
CREATE VIEW pic_rows AS
	SELECT p.pic_id, p.file_name, p.pic_type, p.cat_id, p.name, p.description, p.height, p.width,
		r.parent_pic_id, p.show_home, p.pic_order, w.pic_id AS popup, w.window_width, w.window_height
	FROM pics p LEFT JOIN pic_rels r ON r.pic_id = p.pic_id LEFT JOIN pic_popups w ON w.pic_id = p.pic_id;

CREATE PROCEDURE pr_login(user_name VARCHAR(50), password VARCHAR(50))
	SELECT COALESCE((SELECT a.admin_id FROM admins a WHERE a.user_name = user_name AND a.pass = password), 0);

CREATE PROCEDURE pr_cats_main_get()
	SELECT cat_id, name, on_pic_id, off_pic_id FROM cats_main ORDER BY cat_id;

CREATE PROCEDURE pr_cat_main_get(cat_id INT)
	SELECT c.cat_id, c.name, c.on_pic_id, c.off_pic_id FROM cats_main c WHERE c.cat_id = cat_id;

DELIMITER //
CREATE PROCEDURE pr_cat_main_add(name VARCHAR(50), on_pic_id INT, off_pic_id INT)
BEGIN
	INSERT INTO cats_main (name, on_pic_id, off_pic_id) VALUES (name, on_pic_id, off_pic_id);
	SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE pr_pic_add(file_name VARCHAR(100), pic_type INT, name VARCHAR(100), description VARCHAR(500),
	height INT, width INT, cat_id INT, pic_order INT)
BEGIN
	INSERT INTO pics (file_name, pic_type, name, description, height, width, cat_id, pic_order)
		VALUES (file_name, pic_type, name, description, height, width, cat_id, pic_order);
	SELECT LAST_INSERT_ID();
END //
DELIMITER ;

CREATE PROCEDURE pr_cat_main_remove(cat_id INT)
	DELETE FROM cats_main WHERE cats_main.cat_id = cat_id;

CREATE PROCEDURE pr_pic_update(pic_id INT, file_name VARCHAR(100), pic_type INT, name VARCHAR(100),
	description VARCHAR(500), height INT, width INT, show_home BOOLEAN, pic_order INT)
	UPDATE pics p SET p.file_name = file_name, p.pic_type = pic_type, p.name = name, p.description = description,
		p.height = height, p.width = width, p.show_home = show_home, p.pic_order = pic_order
	WHERE p.pic_id = pic_id;

CREATE PROCEDURE pr_pic_delete(pic_id INT)
	DELETE FROM pics WHERE pics.pic_id = pic_id;

CREATE PROCEDURE pr_pic_keyword_add(pic_id INT, keyword VARCHAR(100))
	INSERT INTO pic_keywords VALUES (pic_id, keyword);

CREATE PROCEDURE pr_pic_keyword_delete(pic_id INT)
	DELETE FROM pic_keywords WHERE pic_keywords.pic_id = pic_id;

CREATE PROCEDURE pr_pic_rel_add(pic_id INT, parent_pic_id INT)
	REPLACE INTO pic_rels VALUES (pic_id, parent_pic_id);

CREATE PROCEDURE pr_pic_popup_add(pic_id INT, window_height INT, window_width INT)
	REPLACE INTO pic_popups VALUES (pic_id, window_height, window_width);

CREATE PROCEDURE pr_pic_popup_delete(pic_id INT)
	DELETE FROM pic_popups WHERE pic_popups.pic_id = pic_id;

CREATE PROCEDURE pr_pic_get(pic_id INT)
	SELECT * FROM pic_rows r WHERE r.pic_id = pic_id;

CREATE PROCEDURE pr_pic_get_random(cat_id INT)
	SELECT * FROM pic_rows r WHERE r.cat_id = cat_id ORDER BY RAND() LIMIT 1;

CREATE PROCEDURE pr_pic_thumbs_get(cat_id INT)
	SELECT * FROM pic_rows r WHERE r.cat_id = cat_id AND r.pic_type = 1 ORDER BY r.pic_order, r.pic_id;

CREATE PROCEDURE pr_pics_get_by_main_cat(cat_id INT)
	SELECT * FROM pic_rows r WHERE r.cat_id = cat_id ORDER BY r.pic_order, r.pic_id;

CREATE PROCEDURE pr_pics_get_by_thumb_pic(thumb_pic_id INT)
	SELECT * FROM pic_rows r WHERE r.parent_pic_id = thumb_pic_id ORDER BY r.pic_order, r.pic_id;

CREATE PROCEDURE pr_pics_get_by_home()
	SELECT * FROM pic_rows r WHERE r.show_home ORDER BY r.pic_order, r.pic_id;

-- the thumbnails that have any (`or` true) or all of the words as keywords; a NULL word is left out
CREATE PROCEDURE pr_pic_search(`or` BOOLEAN, word_one VARCHAR(100), word_two VARCHAR(100), word_three VARCHAR(100))
	SELECT * FROM pic_rows r WHERE r.pic_type = 1
		AND (SELECT COUNT(DISTINCT k.keyword) FROM pic_keywords k
			WHERE k.pic_id = r.pic_id AND k.keyword IN (word_one, word_two, word_three))
		>= IF(`or`, 1, (word_one IS NOT NULL) + (word_two IS NOT NULL) + (word_three IS NOT NULL));
