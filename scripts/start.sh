#!/usr/bin/env bash
# Starts the service: MariaDB (var/db, 127.0.0.1:3306) with the database loaded from
# 001_DataLayer/Database/, fastcgi-mono-server4 (127.0.0.1:9000) with the site 003_WebService/,
# and nginx on http://127.0.0.1:8080.  FRESH=1 drops and reloads the database.
# HTTP_PORT, DB_PORT and FCGI_PORT move it to other ports (to run a second copy beside it).
set -e
HTTP_PORT=${HTTP_PORT:-8080} DB_PORT=${DB_PORT:-3306} FCGI_PORT=${FCGI_PORT:-9000}
ROOT=$(cd "$(dirname "$0")/.." && pwd)
SITE=$ROOT/003_WebService
VAR=$ROOT/var
DB=$ROOT/001_DataLayer/Database
mkdir -p "$VAR/log" "$VAR/nginx" "$VAR/tmp" "$SITE/var/mail" "$SITE/var/files/Reports" \
  "$SITE/var/files/Orders" "$SITE/var/files/UserLogos" "$SITE/var/files/InquiryFiles" "$SITE/var/files/CustomerUserGuides" \
  "$SITE/var/files/CustomerImages" "$SITE/var/files/CategoryImages" "$SITE/var/files/UserImages" "$SITE/var/files/UserDocuments" \
  "$SITE/var/files/BrandImage" "$SITE/var/files/ProductCertificates" "$SITE/var/files/ProductBlocks" "$SITE/var/files/OrderDesignFiles" "$SITE/var/files/BillBoardImages" "$SITE/var/files/ShipmentImage"
# The EvraFen logo that printed mails and documents take from the files folder.
cp -n "$SITE/EmailTemplates/images/EvraFenLogo.png" "$SITE/var/files/"
# The image files of seed.sql's product images.
cp -rn "$DB/files/." "$SITE/var/files/"

# Web.config names the mail pickup folder and the files folder by absolute path, and the ports.
sed -i -e "s#pickupDirectoryLocation=\"[^\"]*\"#pickupDirectoryLocation=\"$SITE/var/mail\"#" \
       -e "s#Server=127.0.0.1;Port=[0-9]*;#Server=127.0.0.1;Port=$DB_PORT;#" -e "s#http://127.0.0.1:[0-9]*/#http://127.0.0.1:$HTTP_PORT/#g" \
       -e "s#key=\"FilesPhysicalPath40\" value=\"[^\"]*\"#key=\"FilesPhysicalPath40\" value=\"$SITE/var/files/\"#" "$SITE/Web.config"

sql() { mariadb --protocol=socket -S "$VAR/mysqld.sock" -uroot "$@"; }

if [ ! -d "$VAR/db/mysql" ]; then
  mariadb-install-db --datadir="$VAR/db" --user=root --auth-root-authentication-method=socket > "$VAR/log/install-db.log" 2>&1
fi
if ! sql -e 'select 1' > /dev/null 2>&1; then
  mariadbd --datadir="$VAR/db" --tmpdir="$VAR/tmp" --user=root --bind-address=127.0.0.1 --port=$DB_PORT \
    --socket="$VAR/mysqld.sock" --pid-file="$VAR/mysqld.pid" --log-error="$VAR/log/mariadb.log" \
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci > /dev/null 2>&1 &
  for i in $(seq 60); do sql -e 'select 1' > /dev/null 2>&1 && break; sleep 1; done
fi
if [ "${FRESH:-0}" = 1 ] || ! sql -e 'use evrafen' > /dev/null 2>&1; then
  sql -e "DROP DATABASE IF EXISTS evrafen; CREATE DATABASE evrafen;
          CREATE USER IF NOT EXISTS 'evrafen'@'127.0.0.1' IDENTIFIED BY 'evrafen';
          GRANT ALL ON evrafen.* TO 'evrafen'@'127.0.0.1'; GRANT SELECT ON mysql.proc TO 'evrafen'@'127.0.0.1';"
  sql evrafen < "$DB/schema.sql"
  for f in "$DB"/procedures/*.sql; do sql evrafen < "$f"; done
  sql evrafen < "$DB/seed.sql"
  rm -f "$SITE/Subdomain.xml"
fi
# The customers' subdomains (CustomersController keeps them in the site root).
[ -f "$SITE/Subdomain.xml" ] || echo '<Customers />' > "$SITE/Subdomain.xml"

if [ ! -f "$VAR/fastcgi.pid" ] || ! kill -0 "$(cat "$VAR/fastcgi.pid")" 2> /dev/null; then
  (cd "$SITE" && exec fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI_PORT \
     > "$VAR/log/fastcgi.log" 2>&1) &
  echo $! > "$VAR/fastcgi.pid"
fi

cat > "$VAR/nginx/nginx.conf" <<CONF
pid $VAR/nginx/nginx.pid;
error_log $VAR/log/nginx-error.log;
events { worker_connections 256; }
http {
  access_log $VAR/log/nginx-access.log;
  client_body_temp_path $VAR/nginx;
  fastcgi_temp_path $VAR/nginx;
  client_max_body_size 100m;
  server {
    listen 127.0.0.1:$HTTP_PORT;
    root $SITE;
    include $ROOT/stubs/SmsGateway/nginx.conf;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
if [ ! -f "$VAR/nginx/nginx.pid" ] || ! kill -0 "$(cat "$VAR/nginx/nginx.pid")" 2> /dev/null; then
  nginx -c "$VAR/nginx/nginx.conf" -p "$VAR/nginx" 2> /dev/null
fi

# The first request compiles the site; wait until Web API answers.
for i in $(seq 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:$HTTP_PORT/api/en/no-such-route || true)
  [ "$code" = 404 ] && break
  sleep 1
done
echo "service on http://127.0.0.1:$HTTP_PORT (answer to an unknown route: $code)"
