#!/bin/bash
# Stand-in for the directory (an Active Directory domain controller): starts Debian's OpenLDAP
# slapd on ldap://127.0.0.1:${LDAP_PORT:-3890}/ with a new database in a temporary folder, and
# loads entries.ldif. Stop it with: kill "$(cat /tmp/obsavio-ldap/slapd.pid)"
set -e
STUBS="$(cd "$(dirname "$0")" && pwd)"
DATA=/tmp/obsavio-ldap
PORT="${LDAP_PORT:-3890}"
if [ -f "$DATA/slapd.pid" ]; then kill "$(cat "$DATA/slapd.pid")" 2>/dev/null || true; sleep 1; fi
rm -rf "$DATA" && mkdir -p "$DATA"
sed "s|@STUBS@|$STUBS|; s|@DATA@|$DATA|g" "$STUBS/slapd.conf" > "$DATA/slapd.conf"
# slapd keeps the descriptors it inherits; closed here, so that whoever reads the caller's
# output is not kept waiting by slapd.
(cd /proc/self/fd && for fd in *; do [ "$fd" -gt 2 ] && eval "exec $fd>&-" 2> /dev/null; done
 exec slapd -f "$DATA/slapd.conf" -h "ldap://127.0.0.1:$PORT/" < /dev/null)
for i in $(seq 50); do ldapsearch -x -H "ldap://127.0.0.1:$PORT/" -b "" -s base > /dev/null 2>&1 && break; sleep 0.2; done
ldapadd -x -H "ldap://127.0.0.1:$PORT/" -D "cn=admin,dc=example,dc=com" -w admin -f "$STUBS/entries.ldif" > /dev/null
