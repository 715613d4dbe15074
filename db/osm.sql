-- Stand-in for the OSM address database (reverse geocoding), for development and tests only.
-- Plain PostgreSQL 15, no PostGIS: a table of named places and public.get_adres(boylam, enlem)
-- returning the name of the nearest place. Safe to load repeatedly:
--   psql -d OSM -f db/osm.sql
--
-- The program calls  SELECT public.get_adres(@boylam,@enlem)  with both values sent as untyped
-- strings such as '28.97840000' (longitude first). Untyped literals resolve to double precision.

CREATE TABLE IF NOT EXISTS public.yerler (
    id     serial PRIMARY KEY,
    ad     text NOT NULL UNIQUE,           -- place name / address text
    enlem  double precision NOT NULL,      -- latitude
    boylam double precision NOT NULL       -- longitude
);

INSERT INTO public.yerler (ad, enlem, boylam) VALUES
    ('Sultanahmet, Fatih, İstanbul',        41.0054, 28.9768),
    ('Eminönü, Fatih, İstanbul',            41.0170, 28.9700),
    ('Taksim Meydanı, Beyoğlu, İstanbul',   41.0369, 28.9850),
    ('Kadıköy İskelesi, Kadıköy, İstanbul', 40.9903, 29.0230),
    ('Levent, Beşiktaş, İstanbul',          41.0819, 29.0110),
    ('Kızılay Meydanı, Çankaya, Ankara',    39.9208, 32.8541),
    ('Ulus, Altındağ, Ankara',              39.9420, 32.8547),
    ('Anıtkabir, Çankaya, Ankara',          39.9250, 32.8369)
ON CONFLICT (ad) DO NOTHING;

-- Nearest place by equirectangular distance (good enough at city scale). NULL when the
-- table is empty or an argument is NULL.
CREATE OR REPLACE FUNCTION public.get_adres(boylam double precision, enlem double precision)
RETURNS text
LANGUAGE sql STABLE
AS $$
    SELECT y.ad
    FROM public.yerler y
    ORDER BY ((y.boylam - get_adres.boylam) * cos(radians(get_adres.enlem))) ^ 2
           + (y.enlem - get_adres.enlem) ^ 2
    LIMIT 1
$$;
