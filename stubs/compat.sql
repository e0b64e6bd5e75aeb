-- Stand-in for SQL Server: gives PostgreSQL what the reports' T-SQL and src/Schema.sql use and it lacks.
CREATE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';

CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

CREATE DOMAIN datetime AS timestamp;
