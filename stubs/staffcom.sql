-- Stand-in for the StaffCom database (SAP SQL Anywhere) on PostgreSQL, reached through psqlODBC.
-- It holds only the tables, columns and functions that the library's SQL uses; the tests insert their own rows.

create table dummy (dummy_col integer);
insert into dummy values (0);

-- SQL Anywhere's Isnull(): the first argument when it is not null.
create function isnull(anyelement, anyelement) returns anyelement
    as $$ select coalesce($1, $2) $$ language sql;

-- sf_convertstring(text, 'AN', keep, replacement): every character that is not a letter, a digit or one of keep becomes replacement.
create function sf_convertstring(source text, kind text, keep text, replacement text) returns text
    as $$ select coalesce(string_agg(case when c ~ '[[:alnum:]]' or strpos(keep, c) > 0 then c else replacement end, '' order by n), '')
          from regexp_split_to_table(source, '') with ordinality as t(c, n) $$ language sql;

-- sf_encryptpassword(text): base64 of the UTF-8 bytes, as WELRETROWebServices.EncryptString.
create function sf_encryptpassword(password text) returns text
    as $$ select translate(encode(convert_to(password, 'UTF8'), 'base64'), E'\n', '') $$ language sql;

create table supported_apps (
    supported_app_id integer primary key,
    app_name varchar(100),
    active_indicator char(1),
    staffcom_authentication char(1)
);

create table location_staff (
    location_staff_id integer primary key,
    corp_code varchar(20),
    active_indicator char(1)
);

create table sec_users (
    location_staff_id integer,
    user_name varchar(100),
    password varchar(100)
);

create table agents (
    agent_id integer primary key,
    active_indicator char(1)
);

create table users (
    user_id integer primary key,
    user_name varchar(100),
    user_password varchar(200),
    active_ind char(1),
    staffcom_user char(1),
    location_staff_id integer
);
