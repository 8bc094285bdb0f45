-- amazonproduct のサーバー側データベース (MariaDB)
CREATE DATABASE IF NOT EXISTS amazonproduct CHARACTER SET utf8mb4;
USE amazonproduct;

-- ライセンス（キー、有効期限、保存した設定のJSON、ログイン中か）
CREATE TABLE IF NOT EXISTS license (
    license_key  VARCHAR(64) NOT NULL PRIMARY KEY,
    expiry_date  DATE        NOT NULL,
    setting      TEXT        NULL,
    logged_in    TINYINT(1)  NOT NULL DEFAULT 0
);

-- 共用サーバーのSelling Partner APIキー
CREATE TABLE IF NOT EXISTS api_spapi (
    id           INT          NOT NULL AUTO_INCREMENT PRIMARY KEY,
    clientid     VARCHAR(255) NOT NULL,
    clientsecret VARCHAR(255) NOT NULL,
    accesskey    VARCHAR(255) NOT NULL,
    secretkey    VARCHAR(255) NOT NULL,
    refreshtoken VARCHAR(1024) NOT NULL
);

-- アプリが接続するユーザー（App.config の接続文字列）
CREATE USER IF NOT EXISTS 'amazonproduct'@'localhost' IDENTIFIED BY 'amazonproduct';
GRANT SELECT, INSERT, UPDATE, DELETE ON amazonproduct.* TO 'amazonproduct'@'localhost';
